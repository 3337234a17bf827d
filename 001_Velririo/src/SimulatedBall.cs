/*
 * Precomputes a ball's whole movement after a kick, pass or drop as a list of TrajectorySection
 * pieces, then replays that list frame by frame. CreateCompleteTrajectory and CreatePassTrajectory
 * build the list from a launch velocity. It holds parabolic hops whose vertical speed shrinks at
 * each ground bounce, then a slide that slows at a constant rate, and any piece that meets a field
 * or goal wall is cut there and followed by a reflected piece. KickBall, PassBall or DropBall
 * stores a list and switches to Moving, after which Update advances the elapsed time, maps it to a
 * piece and a local time inside it, moves the ball, and stops it once the summed piece durations
 * run out. The collision-time helpers report the wall they hit through m_nextPlaneColision, so
 * that field is read right after the call that set it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimulatedBall : MonoBehaviour
{
  public enum BallState { Idle, Moving };

  /// <summary>
  /// Vertical acceleration for hops: a launch speed of 10 upward with 10 here gives an apex of
  /// 10²/(2·10)=5 and an air time of 2·10/10=2.
  /// </summary>
  public int Gravity = 10;
  /// <summary>
  /// Constant slide deceleration: a slide at speed 5 with 10 stops after 5/10=0.5 and covers
  /// 5·0.5−10·0.5²/2=1.25.
  /// </summary>
  public float GroundSlideCoeficient = 10;
  /// <summary>
  /// Share of vertical energy lost per ground bounce: the next hop's vertical speed is
  /// v·sqrt(1−loss), so 0.8 keeps about 0.447 of it and 1 keeps none.
  /// </summary>
  [Range(0.2f, 1)]
  public float BounceEnergyLoss = 0.8f;

  /// <summary>
  /// Defaults to Idle, the first enum member, so Update does nothing until KickBall runs.
  /// </summary>
  private BallState m_ballState;

  public BallState State
  {
    get { return m_ballState; }
    private set { m_ballState = value; }
  }

  /// <summary>
  /// Kick moment on the network clock; in multiplayer the elapsed time is recomputed from it every
  /// frame and scaled by 1/1000.
  /// </summary>
  private long m_kickTimeStamp;
  /// <summary>
  /// The clock that selects the current piece and the position within it.
  /// </summary>
  private float m_timeSinceKick;
  /// <summary>
  /// Sum of the playable durations of all pieces, each being TimeTotal minus its start and end
  /// trims; the ball stops once m_timeSinceKick passes it.
  /// </summary>
  private float m_totalMovementTime;
  /// <summary>
  /// Pieces of the current movement in play order; KickBall stores the caller's list instance, not
  /// a copy.
  /// </summary>
  private List<TrajectorySection> m_trajectory;

  /// <summary>
  /// Euler angles drawn at kick time and used as a spin rate of twice these angles per second.
  /// </summary>
  private Vector3 m_randomRotation;
  /// <summary>
  /// Wall normal found by the last GetParabolaColisionTime or GetSlideColisionTime call, zero if
  /// none; callers copy it into CollisionWallNormal before the next such call overwrites it.
  /// </summary>
  private Vector3 m_nextPlaneColision;
  private SphereCollider m_ball;

  /// <summary>
  /// Axis-aligned box of a collider plus four side normals from CreateCollisionNormals; for a box
  /// with positive extents they are South (0,0,1) on the min-z side, North (0,0,−1) on max-z, West
  /// (−1,0,0) on min-x and East (1,0,0) on max-x.
  /// </summary>
  public class CollisionBounds
  {
    public Vector3 MinBoundary;
    public Vector3 MaxBoundary;
    public Vector3 NorthNormal;
    public Vector3 SouthNormal;
    public Vector3 EastNormal;
    public Vector3 WestNormal;
  }

  /// <summary>
  /// The field box bounds pieces outside a goal; once a piece is inside a goal, walls come from the
  /// goal box on the side the ball travels toward in x.
  /// </summary>
  private CollisionBounds m_field;
  private CollisionBounds m_leftGoal;
  private CollisionBounds m_rightGoal;

  /// <summary>
  /// Unit direction of the last frame's step, or zero while Idle or when the ball did not move.
  /// </summary>
  private Vector3 m_currentMoveVector;
  /// <summary>
  /// Set when the goal event fires so it fires once per movement; cleared by StopBallMovement.
  /// </summary>
  private bool m_goalScored;

  public Vector3 CurrentMoveVector
  {
    get { return m_currentMoveVector; }
  }

  void Start()
  {
    // Bounds are read once here, so later changes to the field or goal colliders do not reach the
    // computed trajectories.
    m_field       = CreateCollisionNormals(FieldController.Instance.FieldCollider);
    m_leftGoal    = CreateCollisionNormals(FieldController.Instance.LeftGoalCollider);
    m_rightGoal   = CreateCollisionNormals(FieldController.Instance.RightGoalCollider);

    m_ball = collider as SphereCollider;
    // Rests the ball on the field floor at floor height plus radius, keeping x and z.
    Vector3 rectifyPosition = new Vector3(transform.position.x, m_field.MinBoundary.y + m_ball.radius, transform.position.z);
    transform.position = rectifyPosition;
    // Starts empty so TrajectoryScoresGoal reports no goal before the first kick.
    m_trajectory = new List<TrajectorySection>();
  }

  void Update()
  {
    switch (State)
    {
      case BallState.Idle:
        // Do nothing, ball is idle for now.
        m_currentMoveVector = Vector3.zero;
        break;

      case BallState.Moving:
        // Gets time difference between kick time and current time
        if (GameFlowController.Instance.IsSinglePlayer)
        {
          // Single player sums frame time from the zero that KickBall sets.
          m_timeSinceKick += Time.deltaTime;
        }
        else
        {
          // Networked play derives the elapsed time from the shared clock, so the position depends
          // on the clock and the kick timestamp, not on how many frames ran.
          m_timeSinceKick = (TimeManager.Instance.NetworkTime - m_kickTimeStamp) / 1000.0f;
        }

        // Position is updated before the stop check, so on the frame that passes the end the ball
        // is placed on the last piece's FinalPosition and then stopped.
        UpdateBallPosition();
        UpdateBallRotation();
        // Stops ball once the whole trajectory has been travelled
        if (m_timeSinceKick > m_totalMovementTime)
        {
          StopBallMovement();
        }
        break;
    }
  }

  private void UpdateBallRotation()
  {
    // Rotates ball in a random vector over time.
    transform.Rotate(Time.deltaTime * m_randomRotation * 2);
  }

  // Updates ball position given the trajectory list set on KickBall
  private void UpdateBallPosition()
  {
    // Past the end, the last piece's final position is used directly instead of extrapolating
    // beyond it.
    bool lastTrajectory = false;
    if (m_timeSinceKick > m_totalMovementTime)
    {
      lastTrajectory = true;
    }

    // FindTrajectory returns the last index when the time is past every piece, so a finished
    // movement still resolves to a piece.
    int trajectoryIndex = FindTrajectory(m_timeSinceKick);
    TrajectorySection trajectory = m_trajectory[trajectoryIndex];

    Vector3 newBallPosition;
    if (!lastTrajectory)
    {
      // Local time starts at the piece's TimeStartDelta and is capped at TimeTotal−TimeEndDelta,
      // the wall-hit moment; with TimeTotal 2 and TimeEndDelta 0.5 the ball holds at local time
      // 1.5 until the next piece takes over.
      float trajectoryCurrentTime = CalculateTrajectoryCurrentTime(trajectory);
      trajectoryCurrentTime = Mathf.Min(
          trajectoryCurrentTime,
          (trajectory.TimeTotal - trajectory.TimeEndDelta));

      // Hop and pass pieces set ParabolaHeight from vertical speed or pass height and are sampled
      // by their fraction of TimeTotal; CalculateSlideInfo never sets it, so slides use the
      // friction formula, as does a hop launched with zero vertical speed.
      if (trajectory.ParabolaHeight > 0)
        newBallPosition = Parabola.Sample(
                trajectory.InitialPosition, trajectory.FinalPosition, trajectory.ParabolaHeight, trajectoryCurrentTime / trajectory.TimeTotal);
      else
        newBallPosition = GetBallSlidePosition(trajectory.InitialVelocity, trajectory.InitialPosition, trajectoryCurrentTime);
    }
    else
    {
      newBallPosition = trajectory.FinalPosition;
    }
    m_currentMoveVector = (newBallPosition - transform.position).normalized;
    // Moves through the Rigidbody when one is attached, otherwise sets the transform directly.
    if (rigidbody == null)
      transform.position = newBallPosition;
    else
      rigidbody.MovePosition(newBallPosition);

    // A charged ball loses its charge once any earlier piece ended at a wall, meaning the ball has
    // already rebounded during this movement.
    if (Ball.Instance.IsCharged)
    {
      for (int i = 0; i < trajectoryIndex; i++)
      {
        if (m_trajectory[i].HasCollision)
        {
          Ball.Instance.IsCharged = false;
          break;
        }
      }
    }

    // Only pieces precomputed as entering a goal trigger a check, and the actual position must
    // also be past the goal line before ScoreGoal is called.
    if (trajectory.HasEnteredGoal && !m_goalScored)
    {
      Debug.Log("HasEnteredGoal");
      if (IsBallInsideGoal(newBallPosition, true))
      {
        m_goalScored = true;
      }
    }
  }

  // Finds the trajectory in use by the ball at time p_timeSinceKick
  private int FindTrajectory(float p_timeSinceKick)
  {
    // Defaults to the last piece so times beyond the end clamp to it.
    int index = m_trajectory.Count - 1;
    float usedTime = 0.0f;
    // Accumulates playable durations and takes the first piece whose end is at or after the time;
    // with durations 2 and 0.5, time 1.2 gives 0, 2.3 gives 1, and 3 keeps the default last index.
    for (int i = 0; i < m_trajectory.Count; i++)
    {
      usedTime += m_trajectory[i].TimeTotal - (m_trajectory[i].TimeStartDelta + m_trajectory[i].TimeEndDelta);
      if (p_timeSinceKick <= usedTime)
      {
        index = i;
        break;
      }
    }
    return index;
  }

  // Calculates the current time of the trajectory(p_trajectory), taking the time delta's into account
  private float CalculateTrajectoryCurrentTime(TrajectorySection p_trajectory)
  {
    // Subtracts the playable durations of the earlier pieces and adds this piece's TimeStartDelta,
    // since its own clock starts at that offset; with 2 already played, a start delta of 0.3 and
    // elapsed 2.1, local time is 0.4.
    float usedTime = 0.0f;
    float currentTime = 0.0f;
    for (int i = 0; i < m_trajectory.Count; i++)
    {
      // The first piece in the list that compares equal is used; if none matches, 0 is returned.
      if (p_trajectory == m_trajectory[i])
      {
        currentTime = m_timeSinceKick - usedTime + m_trajectory[i].TimeStartDelta;
        break;
      }
      usedTime += m_trajectory[i].TimeTotal - (m_trajectory[i].TimeStartDelta + m_trajectory[i].TimeEndDelta);
    }
    return currentTime;
  }

  // Calculates the total time of movement based on the trajectories given
  private float CalculateMovementTime()
  {
    // Uses the same playable duration as FindTrajectory, so the stop time lines up with the last
    // piece's end.
    float totalTime = 0.0f;
    for (int i = 0; i < m_trajectory.Count; i++)
    {
      totalTime += m_trajectory[i].TimeTotal - (m_trajectory[i].TimeStartDelta + m_trajectory[i].TimeEndDelta);
    }
    return totalTime;
  }

  public void StopBallMovement()
  {
    // When no sphere collider has been stored, nothing is reset.
    if (m_ball == null)
    {
      return;
    }
    // Snaps the height to the radius while keeping x and z.
    Vector3 lastPosition = new Vector3(
        transform.position.x, m_ball.radius, transform.position.z);

    transform.position = lastPosition;
    // Clears the per-movement state (goal flag, pass target and charge); team states are refreshed
    // only when nobody owns the ball.
    m_goalScored = false;
    State = BallState.Idle;
    TeamPlayer.ResetPassTarget();
    Ball.Instance.IsCharged = false;
    if (Ball.Instance.GetOwner() == null)
    {
      GameController.Instance.UpdateTeamStates();
    }
  }

  public void KickBall(List<TrajectorySection> p_trajectories, long p_kickTime)
  {
    m_trajectory = p_trajectories;
    m_kickTimeStamp = p_kickTime;

    // The total is computed once here, so the list must be complete before the call.
    m_totalMovementTime = CalculateMovementTime();
    // Used as-is in single player; in multiplayer the next Update overwrites it from the
    // timestamp.
    m_timeSinceKick = 0.0f;
    m_randomRotation = Random.rotation.eulerAngles;
    State = BallState.Moving;
  }

  /// <summary>
  /// Same behaviour as KickBall; the supplied pieces alone make it a pass.
  /// </summary>
  public void PassBall(List<TrajectorySection> p_trajectories, long p_kickTime)
  {
    KickBall(p_trajectories, p_kickTime);
  }

  /// <summary>
  /// Same behaviour as KickBall; the supplied pieces alone define the drop.
  /// </summary>
  public void DropBall(List<TrajectorySection> p_trajectories, long p_kickTime)
  {
    KickBall(p_trajectories, p_kickTime);
  }

  // Returns the ball bounce count it would have given some initial Y velocity
  private int BounceCount(Vector3 p_initialVel)
  {
    // Counts hops until the vertical speed falls to 0.02 or below, using the same sqrt(1−loss)
    // factor as CreateCompleteTrajectory; vy 1 with loss 0.8 goes 1, 0.447, 0.2, 0.089, 0.04, then
    // 0.018, giving 5, while a start of 0.02 or less, or a downward one, gives 0.
    int bounces = 0;
    float value = p_initialVel.y;
    while (value > 0.02f)
    {
      bounces++;
      value = Mathf.Sqrt(Mathf.Pow(value, 2) * (1 - BounceEnergyLoss));
    }

    return bounces;
  }

  // Creates a list of parabola representing the whole trajectory for the ball given an initial velocity
  public List<TrajectorySection> CreateCompleteTrajectory(Vector3 p_velocity, Vector3 p_initialPos)
  {
    TrajectorySection trajectory;
    int bounces = BounceCount(p_velocity);
    Vector3 currentVelocity = p_velocity;
    Vector3 initialPosition = p_initialPos;
    bool goalScored = false;

    List<TrajectorySection> trajectories = new List<TrajectorySection>();
    // Ends early once a piece enters a goal, so the rest of the movement is the slide inside it.
    for (; bounces > 0 && !goalScored; bounces--)
    {
      //Create parabola for the initial speed + all other parabolas generated by collisions.
      trajectory = CalculateParabolaInfo(currentVelocity, initialPosition, 0, goalScored);
      trajectories.Add(trajectory);
      if (trajectory.HasEnteredGoal)
      {
        goalScored = true;
      }

      // Each hop is followed by its chain of wall reflections until a piece lands without touching
      // a wall.
      while (trajectory.HasCollision)
      {
        trajectory = CalculateCollisionParabola(trajectory, trajectory.CollisionWallNormal, goalScored);
        trajectories.Add(trajectory);
        if (trajectory.HasEnteredGoal)
        {
          goalScored = true;
        }
      }

      // The next hop starts from the last reflected piece, so it keeps the reflected horizontal
      // direction while its vertical speed is cut by the bounce factor.
      currentVelocity = trajectory.InitialVelocity;
      currentVelocity.y = Mathf.Sqrt(Mathf.Pow(currentVelocity.y, 2) * (1 - BounceEnergyLoss));
      initialPosition = trajectory.FinalPosition;                                                // next trajectory starts at the last position
    }

    //Create ground dribble/slide after all parabolas.
    trajectory = CalculateSlideInfo(currentVelocity, initialPosition, goalScored);
    // The slide uses the velocity left after the last hop, or the launch velocity when BounceCount
    // gave 0, and carries the goal flag so its walls come from the goal box.
    trajectories.Add(trajectory);
    if (trajectory.HasEnteredGoal)
    {
      goalScored = true;
    }

    while (trajectory.HasCollision)
    {
      trajectory = CalculateCollisionSlide(trajectory, trajectory.CollisionWallNormal, goalScored);
      trajectories.Add(trajectory);
      if (trajectory.HasEnteredGoal)
      {
        goalScored = true;
      }
    }

    return trajectories;
  }

  /// <summary>
  /// Builds a pass: one arc from the start straight to p_finalPos at the horizontal speed of
  /// p_velocity, then a slide from p_finalPos at that same horizontal velocity plus its wall
  /// reflections. The arc is never tested against walls, and no piece is marked as entering a goal.
  /// </summary>
  public List<TrajectorySection> CreatePassTrajectory(Vector3 p_velocity, Vector3 p_initialPos, Vector3 p_finalPos, float p_height)
  {
    TrajectorySection trajectory;

    Vector3 currentVelocity = p_velocity;
    // The vertical part is dropped so horizontal speed alone sets the arc's duration;
    // CalculatePassInfo derives its own launch vy from p_height.
    currentVelocity.y = 0.0f;
    Vector3 initialPosition = p_initialPos;
    bool goalScored = false;

    List<TrajectorySection> trajectories = new List<TrajectorySection>();

    trajectory = CalculatePassInfo(currentVelocity, initialPosition, p_finalPos, p_height);
    trajectories.Add(trajectory);
    trajectory = CalculateSlideInfo(currentVelocity, p_finalPos, goalScored);
    trajectories.Add(trajectory);
    while (trajectory.HasCollision)
    {
      trajectory = CalculateCollisionSlide(trajectory, trajectory.CollisionWallNormal, goalScored);
      trajectories.Add(trajectory);
    }

    return trajectories;
  }

  /// <summary>
  /// True when any piece of the current movement was precomputed to enter a goal; false when there
  /// is no list.
  /// </summary>
  public bool TrajectoryScoresGoal()
  {
    if (m_trajectory == null)
    {
      return false;
    }

    for (int i = 0; i < m_trajectory.Count; i++)
    {
      if (m_trajectory[i].HasEnteredGoal)
      {
        return true;
      }
    }

    return false;
  }

  // Calculates the point where the segment crosses the plane, returns zero if it doesn't
  private Vector3 CalculateSegmentPlaneIntersection(Vector3 p_planeNormal, Vector3 p_planePoint, Vector3 p_segmentP0, Vector3 p_segmentP1)
  {
    // Solves n·(P0 + t·u − Q) = 0, so t = −n·w / n·u; with normal (1,0,0), a plane at x=3 and a
    // segment from x=0 to x=4, t is 0.75. A segment parallel to the plane and off it gives an
    // infinite t, which the range test rejects.
    Vector3 u = p_segmentP1 - p_segmentP0;
    Vector3 w = p_segmentP0 - p_planePoint;
    float D = Vector3.Dot(p_planeNormal, u);
    float N = -Vector3.Dot(p_planeNormal, w);

    float tIntersect = N / D;
    if (tIntersect < 0 || tIntersect > 1)
    {
      return Vector3.zero;
    }

    return p_segmentP0 + tIntersect * u;
  }

  /// <summary>
  /// Tests each piece's straight chord from InitialPosition to FinalPosition rather than its curve,
  /// and returns the first crossing in play order, or zero.
  /// </summary>
  public Vector3 GetCollisionPoint(Vector3 p_planePoint, Vector3 p_planeNormal)
  {
    foreach (TrajectorySection parabola in m_trajectory)
    {
      Vector3 pos = CalculateSegmentPlaneIntersection(p_planeNormal, p_planePoint, parabola.InitialPosition, parabola.FinalPosition);
      if (pos != Vector3.zero)
      {
        return pos;
      }
    }

    return Vector3.zero;
  }

  // Calculates the Trajectory information for a pass
  private TrajectorySection CalculatePassInfo(Vector3 p_initialVelocity, Vector3 p_initialPos, Vector3 p_finalPos, float p_height)
  {
    TrajectorySection trajectory = new TrajectorySection();
    // The apex adds the radius to p_height, so with a positive radius it stays above zero and
    // UpdateBallPosition samples this piece as a parabola.
    trajectory.ParabolaHeight = m_ball.radius + p_height;
    // Duration is straight-line distance over horizontal speed: 10 apart at speed 5 takes 2.
    trajectory.TimeTotal = Vector3.Distance(p_finalPos, p_initialPos) / p_initialVelocity.magnitude;
    // Launch vertical speed that reaches p_height under Gravity, sqrt(2·g·h); a height of 5 with
    // g=10 needs 10.
    p_initialVelocity.y = Mathf.Sqrt(2 * Gravity * p_height);
    trajectory.InitialVelocity = p_initialVelocity;
    trajectory.InitialPosition = p_initialPos;
    trajectory.FinalPosition = p_finalPos;
    trajectory.TimeEndDelta = 0.0f;
    trajectory.TimeStartDelta = 0.0f;
    trajectory.HasCollision = false;
    trajectory.HasEnteredGoal = false;

    return trajectory;
  }

  // Calculates the Trajectory information for a parabola
  private TrajectorySection CalculateParabolaInfo(Vector3 p_initialVelocity, Vector3 p_initialPos, float p_startDeltaTime, bool p_insideGoal)
  {
    TrajectorySection trajectory = new TrajectorySection();
    // Apex v²/(2g) and air time 2|v|/g; vy 4 with g=10 gives 0.8 for both, and with vx 5 the
    // landing is 4 further along x.
    trajectory.ParabolaHeight = Mathf.Pow(p_initialVelocity.y, 2) / (2 * Gravity);
    trajectory.TimeTotal = 2 * (Mathf.Abs(p_initialVelocity.y) / Gravity);
    trajectory.InitialVelocity = p_initialVelocity;
    trajectory.InitialPosition = p_initialPos;
    // Lands on the floor at radius height, reached at constant horizontal velocity over the whole
    // air time.
    trajectory.FinalPosition = new Vector3(0, m_ball.radius, 0);
    trajectory.FinalPosition.x = p_initialPos.x + p_initialVelocity.x * trajectory.TimeTotal;
    trajectory.FinalPosition.z = p_initialPos.z + p_initialVelocity.z * trajectory.TimeTotal;
    trajectory.TimeEndDelta = 0.0f;
    trajectory.TimeStartDelta = p_startDeltaTime;
    trajectory.HasCollision = false;
    trajectory.HasEnteredGoal = false;

    float colisionTime = 0.0f;
    CollisionBounds bounds;

    // Goal box on the side the ball is heading in x: right for positive x, left otherwise,
    // including x of 0.
    if (p_initialVelocity.x > 0.0f)
    {
      bounds = m_rightGoal;
    }
    else
    {
      bounds = m_leftGoal;
    }

    // Already in a goal: only that goal box's walls apply, and the piece stays marked as in the
    // goal.
    if (p_insideGoal)
    {
      // Times run from p_initialPos, which for a reflected hop is its backed-up virtual start, so
      // they match the piece's local clock that begins at TimeStartDelta.
      colisionTime = GetParabolaColisionTime(p_initialVelocity, p_initialPos, trajectory.FinalPosition, bounds);

      // A wall hit before landing turns the remaining air time into TimeEndDelta; with no hit the
      // time is float.MaxValue and nothing is trimmed.
      if (colisionTime < trajectory.TimeTotal)
      {
        trajectory.TimeEndDelta = trajectory.TimeTotal - colisionTime;
        trajectory.CollisionWallNormal = m_nextPlaneColision;
        trajectory.HasCollision = true;
      }
      trajectory.HasEnteredGoal = true;
    }
    else
    {
      // Outside a goal the field walls are tested first; if the chord crosses a goal mouth, the
      // time from that field hit to the goal box wall is added, and that second call also replaces
      // m_nextPlaneColision with the goal wall's normal.
      colisionTime = GetParabolaColisionTime(p_initialVelocity, p_initialPos, trajectory.FinalPosition, m_field);
      Vector3 colisionPoint = GetParabolaCollisionPos(trajectory, colisionTime);
      if (GetGoalCollisionPosition(trajectory) != Vector3.zero)
      {
        trajectory.HasEnteredGoal = true;
        colisionTime += GetParabolaColisionTime(p_initialVelocity, colisionPoint, trajectory.FinalPosition, bounds);
      }

      if (colisionTime < trajectory.TimeTotal)
      {
        trajectory.TimeEndDelta = trajectory.TimeTotal - colisionTime;
        trajectory.CollisionWallNormal = m_nextPlaneColision;
        trajectory.HasCollision = true;
      }
    }

    return trajectory;
  }

  // Calculates the trajectory information for a bounce collision
  private TrajectorySection CalculateCollisionParabola(TrajectorySection p_originalParabola, Vector3 p_collisionPlaneNormal, bool p_insideGoal)
  {
    //Get the position ball hit the colision plane
    Vector3 newParabolaStart = GetParabolaCollisionPos(p_originalParabola, p_originalParabola.TimeTotal - p_originalParabola.TimeEndDelta);
    //Caculate velocity after bounce
    Vector3 velocity = GetColisionVelocity(p_originalParabola.InitialVelocity, p_collisionPlaneNormal, p_insideGoal);
    //Calcualte new initial position
    Vector3 newPosition = new Vector3(0, m_ball.radius, 0);
    // Backs the start off along the new velocity by the time left after the hit, so at local time
    // TimeEndDelta the new arc passes the hit point in x and z; a hit at x 3 with vx −2 and 0.5
    // left starts at x 4.
    newPosition.x = newParabolaStart.x - velocity.x * p_originalParabola.TimeEndDelta;
    newPosition.z = newParabolaStart.z - velocity.z * p_originalParabola.TimeEndDelta;
    //return the new parabola
    return CalculateParabolaInfo(velocity, newPosition, p_originalParabola.TimeEndDelta, p_insideGoal);
  }

  /// <summary>
  /// Extrapolates every axis linearly with the initial velocity; for x and z this is exact within a
  /// hop because horizontal speed is constant.
  /// </summary>
  private Vector3 GetParabolaCollisionPos(TrajectorySection p_originalParabola, float p_collisionTime)
  {
    return new Vector3()
    {
      x = p_originalParabola.InitialPosition.x + p_originalParabola.InitialVelocity.x * p_collisionTime,
      y = p_originalParabola.InitialPosition.y + p_originalParabola.InitialVelocity.y * p_collisionTime,
      z = p_originalParabola.InitialPosition.z + p_originalParabola.InitialVelocity.z * p_collisionTime
    };
  }

  // Calculates the trajectory information for a slide
  private TrajectorySection CalculateSlideInfo(Vector3 p_initialVelocity, Vector3 p_initialPos, bool p_insideGoal)
  {
    // Friction acts against the velocity with fixed magnitude GroundSlideCoeficient.
    Vector3 groundFrictionAcceleartion = p_initialVelocity.normalized * -GroundSlideCoeficient;

    TrajectorySection trajectory = new TrajectorySection();
    // The slide lasts until friction cancels the speed, so the end point v·t+a·t²/2 lies
    // |v|²/(2·coef) along the direction of travel.
    trajectory.TimeTotal = p_initialVelocity.magnitude / GroundSlideCoeficient;
    trajectory.InitialVelocity = p_initialVelocity;
    trajectory.InitialPosition = p_initialPos;
    trajectory.FinalPosition = new Vector3(0, m_ball.radius, 0);
    trajectory.FinalPosition.x = p_initialPos.x + (p_initialVelocity.x * trajectory.TimeTotal) + (groundFrictionAcceleartion.x * trajectory.TimeTotal * trajectory.TimeTotal) / 2;
    trajectory.FinalPosition.z = p_initialPos.z + (p_initialVelocity.z * trajectory.TimeTotal) + (groundFrictionAcceleartion.z * trajectory.TimeTotal * trajectory.TimeTotal) / 2;
    trajectory.TimeEndDelta = 0.0f;
    // Unlike a hop, a reflected slide starts at the real hit point, so it needs no start trim.
    trajectory.TimeStartDelta = 0.0f;
    trajectory.HasCollision = false;
    trajectory.HasEnteredGoal = false;

    float colisionTime = 0.0f;
    CollisionBounds bounds;

    if (p_initialVelocity.x > 0.0f)
    {
      bounds = m_rightGoal;
    }
    else
    {
      bounds = m_leftGoal;
    }

    // Same goal and wall choice as CalculateParabolaInfo, but with the decelerating slide times
    // and positions.
    if (p_insideGoal)
    {
      colisionTime = GetSlideColisionTime(p_initialVelocity, p_initialPos, trajectory.FinalPosition, bounds);
      if (colisionTime < trajectory.TimeTotal)
      {
        trajectory.TimeEndDelta = trajectory.TimeTotal - colisionTime;
        trajectory.CollisionWallNormal = m_nextPlaneColision;
        trajectory.HasCollision = true;
      }
      trajectory.HasEnteredGoal = true;
    }
    else
    {
      colisionTime = GetSlideColisionTime(p_initialVelocity, p_initialPos, trajectory.FinalPosition, m_field);
      Vector3 colisionPoint = GetSlideCollisionPos(trajectory, colisionTime);
      if (GetGoalCollisionPosition(trajectory) != Vector3.zero)
      {
        trajectory.HasEnteredGoal = true;
        colisionTime += GetSlideColisionTime(p_initialVelocity, colisionPoint, trajectory.FinalPosition, bounds);
      }

      if (colisionTime < trajectory.TimeTotal)
      {
        trajectory.TimeEndDelta = trajectory.TimeTotal - colisionTime;
        trajectory.CollisionWallNormal = m_nextPlaneColision;
        trajectory.HasCollision = true;
      }
    }
    return trajectory;
  }

  // Calculates the trajectory information for a slide collision
  private TrajectorySection CalculateCollisionSlide(TrajectorySection p_originalTrajectory, Vector3 p_collisionPlaneNormal, bool p_insideGoal)
  {
    Vector3 groundFrictionAcceleartion = p_originalTrajectory.InitialVelocity.normalized * -GroundSlideCoeficient;

    Vector3 collisionVelocity = new Vector3(0, 0, 0);
    // This is the sliding velocity at the moment of collision, v0 + a·t.
    collisionVelocity.x = p_originalTrajectory.InitialVelocity.x + groundFrictionAcceleartion.x * (p_originalTrajectory.TimeTotal - p_originalTrajectory.TimeEndDelta);
    collisionVelocity.z = p_originalTrajectory.InitialVelocity.z + groundFrictionAcceleartion.z * (p_originalTrajectory.TimeTotal - p_originalTrajectory.TimeEndDelta);

    // Restarts from the hit point with the reflected, scaled velocity, keeping the goal flag.
    Vector3 position = GetSlideCollisionPos(p_originalTrajectory, p_originalTrajectory.TimeTotal - p_originalTrajectory.TimeEndDelta);
    return CalculateSlideInfo(
        GetColisionVelocity(collisionVelocity, p_collisionPlaneNormal, p_insideGoal),
        position,
        p_insideGoal);
  }

  /// <summary>
  /// Position after p_collisionTime of decelerated sliding, held at radius height.
  /// </summary>
  private Vector3 GetSlideCollisionPos(TrajectorySection p_originalTrajectory, float p_collisionTime)
  {
    Vector3 groundFrictionAcceleartion = p_originalTrajectory.InitialVelocity.normalized * -GroundSlideCoeficient;
    return new Vector3(0, m_ball.radius, 0)
    {
      x = p_originalTrajectory.InitialPosition.x + p_originalTrajectory.InitialVelocity.x * p_collisionTime + (groundFrictionAcceleartion.x * p_collisionTime * p_collisionTime) / 2,
      z = p_originalTrajectory.InitialPosition.z + p_originalTrajectory.InitialVelocity.z * p_collisionTime + (groundFrictionAcceleartion.z * p_collisionTime * p_collisionTime) / 2
    };
  }

  /// <summary>
  /// Tests only the walls that the end point lies beyond; each time is the distance to that
  /// boundary over the velocity component, and the smallest wins with its normal. Starting at x 0
  /// with vx 5, end x 4 and max x 3 gives 0.6 and EastNormal.
  /// </summary>
  private float GetParabolaColisionTime(Vector3 p_initialVelocity, Vector3 p_initialPos, Vector3 p_finalPos, CollisionBounds p_bounds)
  {
    float resultTime = float.MaxValue;

    // Reset so that a call finding no wall leaves zero here and returns float.MaxValue.
    m_nextPlaneColision = Vector3.zero;

    float parabolaColisionTime;
    if (p_finalPos.x < p_bounds.MinBoundary.x)
    {
      parabolaColisionTime = Mathf.Abs((p_initialPos.x - p_bounds.MinBoundary.x) / (p_initialVelocity.x));
      if (parabolaColisionTime < resultTime)
      {
        resultTime = parabolaColisionTime;
        m_nextPlaneColision = p_bounds.WestNormal;
      }
    }

    if (p_finalPos.z < p_bounds.MinBoundary.z)
    {
      parabolaColisionTime = Mathf.Abs((p_initialPos.z - p_bounds.MinBoundary.z) / (p_initialVelocity.z));
      if (parabolaColisionTime < resultTime)
      {
        resultTime = parabolaColisionTime;
        m_nextPlaneColision = p_bounds.SouthNormal;
      }
    }

    if (p_finalPos.x > p_bounds.MaxBoundary.x)
    {
      parabolaColisionTime = Mathf.Abs((p_bounds.MaxBoundary.x - p_initialPos.x) / (p_initialVelocity.x));
      if (parabolaColisionTime < resultTime)
      {
        resultTime = parabolaColisionTime;
        m_nextPlaneColision = p_bounds.EastNormal;
      }
    }

    if (p_finalPos.z > p_bounds.MaxBoundary.z)
    {
      parabolaColisionTime = Mathf.Abs((p_bounds.MaxBoundary.z - p_initialPos.z) / (p_initialVelocity.z));
      if (parabolaColisionTime < resultTime)
      {
        resultTime = parabolaColisionTime;
        m_nextPlaneColision = p_bounds.NorthNormal;
      }
    }

    return resultTime;
  }

  /// <summary>
  /// Solves v² = v0² + 2·a·d for the speed on reaching each crossed wall, signed toward it, then t
  /// = (v − v0)/a; v0 5, coef 10 and a wall 1 ahead give v = √5 ≈ 2.24 and t ≈ 0.276.
  /// </summary>
  private float GetSlideColisionTime(Vector3 p_initialVelocity, Vector3 p_initialPos, Vector3 p_finalPos, CollisionBounds p_bounds)
  {
    float resultTime = float.MaxValue;
    float sideTime;
    Vector3 velocity = new Vector3(0, 0, 0);
    Vector3 acceleration = (p_initialVelocity.normalized) * -GroundSlideCoeficient;

    m_nextPlaneColision = Vector3.zero;

    if (p_finalPos.x < p_bounds.MinBoundary.x)
    {
      // Negative root, because the ball is moving toward the min side.
      velocity.x = -Mathf.Sqrt((p_initialVelocity.x * p_initialVelocity.x) + 2 * acceleration.x * (p_bounds.MinBoundary.x - p_initialPos.x));
      sideTime = (velocity.x - p_initialVelocity.x) / acceleration.x;
      if (sideTime < resultTime)
      {
        resultTime = sideTime;
        m_nextPlaneColision = p_bounds.WestNormal;
      }
    }

    if (p_finalPos.z < p_bounds.MinBoundary.z)
    {
      velocity.z = -Mathf.Sqrt((p_initialVelocity.z * p_initialVelocity.z) + 2 * acceleration.z * (p_bounds.MinBoundary.z - p_initialPos.z));
      sideTime = (velocity.z - p_initialVelocity.z) / acceleration.z;
      if (sideTime < resultTime)
      {
        resultTime = sideTime;
        m_nextPlaneColision = p_bounds.SouthNormal;
      }
    }

    if (p_finalPos.x > p_bounds.MaxBoundary.x)
    {
      velocity.x = Mathf.Sqrt((p_initialVelocity.x * p_initialVelocity.x) + 2 * acceleration.x * (p_bounds.MaxBoundary.x - p_initialPos.x));
      sideTime = (velocity.x - p_initialVelocity.x) / acceleration.x;
      if (sideTime < resultTime)
      {
        resultTime = sideTime;
        m_nextPlaneColision = p_bounds.EastNormal;
      }
    }

    if (p_finalPos.z > p_bounds.MaxBoundary.z)
    {
      velocity.z = Mathf.Sqrt((p_initialVelocity.z * p_initialVelocity.z) + 2 * acceleration.z * (p_bounds.MaxBoundary.z - p_initialPos.z));
      sideTime = (velocity.z - p_initialVelocity.z) / acceleration.z;
      if (sideTime < resultTime)
      {
        resultTime = sideTime;
        m_nextPlaneColision = p_bounds.NorthNormal;
      }
    }

    return resultTime;
  }

  // Returns the resulting velocity vector for the ball bounce, balls inside goals bounce less
  private Vector3 GetColisionVelocity(Vector3 p_velocity, Vector3 p_planeNormal, bool p_goalScored)
  {
    // Reflects the velocity across the wall, v − 2(v·n)n, then scales the whole vector; (4,0,2) on
    // normal (1,0,0) becomes (−4,0,2), then (−2,0,1) at 0.5, or (−0.8,0,0.4) inside a goal.
    float energyLoss = 0.5f;
    if (p_goalScored)
    {
      energyLoss = 0.2f;
    }
    return energyLoss * (p_velocity - 2 * Vector3.Dot(p_velocity, p_planeNormal) * p_planeNormal);
  }

  // Returns true if the ball is inside one of the goals, can call the goal event through p_callGoalEvent
  private bool IsBallInsideGoal(Vector3 p_newBallPosition, bool p_callGoalEvent = false)
  {
    // Checks both goals against the field's x limits with a 0.001 tolerance and against the goal's
    // z span; ScoreGoal is called only when p_callGoalEvent is set.
    bool insideGoal = false;
    if (p_newBallPosition.x - 0.001 <= m_field.MinBoundary.x &&
        p_newBallPosition.z <= m_leftGoal.MaxBoundary.z &&
        p_newBallPosition.z >= m_leftGoal.MinBoundary.z)
    {
      insideGoal = true;

      if (p_callGoalEvent)
      {
        GameController.Instance.ScoreGoal(GameController.Instance.LeftGoal);
      }
      Debug.Log("Left goal");
    }
    if (p_newBallPosition.x + 0.001 >= m_field.MaxBoundary.x &&
        p_newBallPosition.z <= m_rightGoal.MaxBoundary.z &&
        p_newBallPosition.z >= m_rightGoal.MinBoundary.z)
    {
      insideGoal = true;

      if (p_callGoalEvent)
      {
        GameController.Instance.ScoreGoal(GameController.Instance.RightGoal);
      }
      Debug.Log("Right goal");
    }
    return insideGoal;
  }

  // Returns position of the collision inside a goal in relation to a trajectory, returns zero otherwise
  private Vector3 GetGoalCollisionPosition(TrajectorySection p_trajectory)
  {
    // The goal mouths are the planes x = left goal max x and x = right goal min x; a crossing
    // counts only inside that goal's z span, and the left goal is tried first.
    Vector3 position = CalculateSegmentPlaneIntersection(m_leftGoal.WestNormal, m_leftGoal.MaxBoundary, p_trajectory.InitialPosition, p_trajectory.FinalPosition);
    if (position != Vector3.zero && position.z <= m_leftGoal.MaxBoundary.z && position.z >= m_leftGoal.MinBoundary.z)
    {
      return position;
    }

    position = CalculateSegmentPlaneIntersection(m_rightGoal.EastNormal, m_rightGoal.MinBoundary, p_trajectory.InitialPosition, p_trajectory.FinalPosition);
    if (position != Vector3.zero && position.z <= m_rightGoal.MaxBoundary.z && position.z >= m_rightGoal.MinBoundary.z)
    {
      return position;
    }

    return Vector3.zero;
  }

  /// <summary>
  /// Same decelerated slide formula as GetSlideCollisionPos, fed a time that UpdateBallPosition has
  /// already capped at the wall or stop moment.
  /// </summary>
  private Vector3 GetBallSlidePosition(Vector3 p_initialVelocity, Vector3 p_initialPos, float p_currentTime)
  {
    Vector3 acceleration = p_initialVelocity.normalized * -GroundSlideCoeficient;
    return new Vector3(0.0f, m_ball.radius, 0.0f)
    {
      x = p_initialPos.x + (p_initialVelocity.x * p_currentTime) + (acceleration.x * p_currentTime * p_currentTime) / 2.0f,
      z = p_initialPos.z + (p_initialVelocity.z * p_currentTime) + (acceleration.z * p_currentTime * p_currentTime) / 2.0f
    };
  }

  // Returns a field boundaries structure, calculating the cross normals from a Collider
  private CollisionBounds CreateCollisionNormals(Collider p_collider)
  {
    // Builds edge vectors of the box and crosses pairs of them; each normal comes from a cross
    // product with a vertical edge, so the box needs a nonzero height to yield unit normals.
    Bounds bounds = p_collider.bounds;
    Vector3 southVector = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z) - new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
    Vector3 westVector = new Vector3(bounds.min.x, bounds.max.y, bounds.min.z) - new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
    Vector3 eastVector = new Vector3(bounds.min.x, bounds.min.y, bounds.max.z) - new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
    Vector3 northVector = new Vector3(bounds.min.x, bounds.max.y, bounds.max.z) - new Vector3(bounds.min.x, bounds.min.y, bounds.max.z);
    Vector3 westVector2 = new Vector3(bounds.max.x, bounds.min.y, bounds.max.z) - new Vector3(bounds.min.x, bounds.min.y, bounds.max.z);
    Vector3 northVector2 = new Vector3(bounds.max.x, bounds.max.y, bounds.max.z) - new Vector3(bounds.max.x, bounds.min.y, bounds.max.z);
    Vector3 southVector2 = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z) - new Vector3(bounds.max.x, bounds.min.y, bounds.max.z);
    return new CollisionBounds
    {
      SouthNormal = Vector3.Cross(southVector, westVector).normalized,
      EastNormal = Vector3.Cross(westVector, eastVector).normalized,
      NorthNormal = Vector3.Cross(northVector, westVector2).normalized,
      WestNormal = Vector3.Cross(northVector2, southVector2).normalized,
      MinBoundary = bounds.min,
      MaxBoundary = bounds.max
    };
  }

}
