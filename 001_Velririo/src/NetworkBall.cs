/*
 * Mirrors the match ball over the network: the overrides call the base Ball logic and then, when
 * the acting player belongs to the local team, send the result to the server through
 * NetworkManager. OnBallKicked and OnBallNewOwner are called by NetworkManager to apply the same
 * messages from the other client. Kick messages carry kick_time, numSections, effect, isCharged
 * and one packed trajectory section per index key, and both sides rely on that layout.
 * m_lastChangedOwnerTime carries state between SetOwner calls to throttle hand-offs within a team.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Logging;
using System;

public class NetworkBall : Ball {
  /// <summary>
  /// Local clock time in milliseconds of the last SetOwner call that got past the throttle; it is
  /// read only for hand-offs between two players of the same team.
  /// </summary>
  private long m_lastChangedOwnerTime;
  public override void SetOwner(TeamPlayer p_player) {
    bool differentOwner = p_player != _owner;
    // MaxValue means no throttling. It stays unless both players exist, differ and share a team,
    // so changes to null, to the other team or to the same owner are never held back.
    long timeDifference = long.MaxValue;
    if (differentOwner) {
      if (p_player != null && _owner != null && p_player.CurrentTeam == _owner.CurrentTeam) {
        timeDifference = TimeManager.LocalTime - m_lastChangedOwnerTime;
      }
    }

    // Example: a team-mate took the ball at local time 900 and another tries at 1000. The
    // difference is 100, below 200, so the call returns without changing owner or refreshing the
    // timestamp.
    if (timeDifference < 200) {
      return;// avoid repetitive accepting
    }

    base.SetOwner(p_player);

    // Only a real change to a local-team player is announced, so each client reports its own
    // team's gains. _owner is read after base.SetOwner, so the ID sent is whatever that call
    // stored.
    if (p_player != null && differentOwner && p_player.CurrentTeam == GameController.Instance.PlayerTeam) {
      SendBallNewOwner(_owner.ID);
    }
    m_lastChangedOwnerTime = TimeManager.LocalTime;
  }

  public override List<TrajectorySection> Release(Vector3 p_direction, Vector3 p_position, long p_time, bool p_tackled = false) {
    List<TrajectorySection> sections = base.Release(p_direction, p_position, p_time, p_tackled);

    // Check if the ball came from Player A or Player B
    if (_previousOwner == null) {
      Debug.LogWarning("Unable to execute Ball::Release(): Ball currently has no owner.");
      return sections;
    }

    // A tackled release is sent even when the previous owner is on the other team.
    if (GameController.Instance.PlayerTeam == _previousOwner.CurrentTeam || p_tackled) {
      SendBallKick(sections, p_time, "none");
    }

    return sections;
  }

  public override List<TrajectorySection> Deflect(Vector3 p_direction, Vector3 p_position, long p_time, bool p_tackled = false) {
    List<TrajectorySection> sections = base.Deflect(p_direction, p_position, p_time, p_tackled);

    if (_previousOwner == null) {
      SendBallKick(sections, p_time, "none");
    }

    return sections;
  }

  public override List<TrajectorySection> Kick(Vector3 p_direction, Vector3 p_position, long p_time, bool p_chargedKick, string p_effect) {
    List<TrajectorySection> sections = base.Kick(p_direction, p_position, p_time, p_chargedKick, p_effect);

    // Check if the ball came from Player A or Player B
    if (_previousOwner == null) {
      Debug.LogWarning("Unable to execute Ball::Kick(): Ball currently has no owner.");
      return sections;
    }

    if (GameController.Instance.PlayerTeam == _previousOwner.CurrentTeam) {
      SendBallKick(sections, p_time, p_effect);
    }

    return sections;
  }

  public override List<TrajectorySection> Pass(Vector3 p_direction, Vector3 p_position, Vector3 p_targetPos, float p_passHeight, long p_time) {
    List<TrajectorySection> sections = base.Pass(p_direction, p_position, p_targetPos, p_passHeight, p_time);

    // Check if the ball came from Player A or Player B
    if (_previousOwner == null) {
      Debug.LogWarning("Unable to execute Ball::Pass(): Ball currently has no owner.");
      return sections;
    }

    if (GameController.Instance.PlayerTeam == _previousOwner.CurrentTeam) {
      SendBallKick(sections, p_time, "pass");
    }

    return sections;
  }


  public void OnBallKicked(ISFSObject p_data) {
    List<TrajectorySection> ballTrajectory = new List<TrajectorySection>();
    var numSections = p_data.GetInt("numSections");
    var kickTime = p_data.GetLong("kick_time");
    string effect = p_data.GetUtfString("effect");

    for (int i = 0; i < numSections; ++i) {
      // Sections are read from keys "0" to numSections-1, the layout SendBallKick writes.
      ballTrajectory.Add(new TrajectorySection(p_data.GetByteArray(i.ToString()).Bytes));
    }

    Simulation.KickBall(ballTrajectory, kickTime);
    SetOwner(null);
    GameController.Instance.UpdateTeamStates(null);
    IsCharged = p_data.GetBool("isCharged");
    if (!effect.Equals("none") && Dispatcher) {
      Dispatcher.PlayFeedback(effect);
    }
  }

  public void OnBallNewOwner(ISFSObject p_data) {
    var ownerID = p_data.GetInt("ownerId");
    TeamPlayer.IDs id = (TeamPlayer.IDs)ownerID;
    TeamPlayer newOwner = GameController.Instance.GetPlayerByID(id);
    TeamPlayer curOwner = GetOwner();
    if (newOwner != null) {
      if (curOwner == null || newOwner != curOwner) {
        // When reached through NetworkManager, Ball.Instance is this object, so the call goes
        // through the override above with its same-team throttle and send check.
        Ball.Instance.SetOwner(newOwner);
        GameController.Instance.UpdateTeamStates(newOwner.CurrentTeam);
      }
    } else {
      Debug.LogWarning("receiving player not found");
    }
  }

  public void SendBallKick(List<TrajectorySection> p_ballTrajectory, long p_timeStamp, string p_effect) {
    SFSObject data = new SFSObject();
    data.PutLong("kick_time", p_timeStamp);
    data.PutInt("numSections", p_ballTrajectory.Count);
    data.PutUtfString("effect", p_effect);
    data.PutBool("isCharged", IsCharged);
    for (int i = 0; i < p_ballTrajectory.Count; ++i) {
      ByteArray sectionBytes = new ByteArray();
      sectionBytes.Bytes = p_ballTrajectory[i].Pack();
      data.PutByteArray(i.ToString(), sectionBytes);
    }
    NetworkManager.Instance.SendBallKick(data);
  }

  public void SendBallNewOwner(TeamPlayer.IDs p_owner) {
    SFSObject data = new SFSObject();
    data.PutInt("ownerId", (int)p_owner);
    NetworkManager.Instance.SendBallNewOwner(data);
  }
}
