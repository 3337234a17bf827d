using UnityEngine;
using System.IO;

/// <summary>
/// One player's state as sent to the other client: where he is, how he moves, his FSM state and
/// whether he has the ball, stamped with the network time.
/// </summary>
public class PlayerState
{
	public TeamPlayer.IDs ID;
	public Vector3 Position;
	public Quaternion Rotation = Quaternion.identity;
	public Vector3 Velocity;
	public int State;
	public bool HasBall;
	public long TimeStamp;

	public PlayerState()
	{
	}

	public PlayerState(byte[] p_data)
	{
		using (BinaryReader reader = new BinaryReader(new MemoryStream(p_data)))
		{
			ID = (TeamPlayer.IDs)reader.ReadInt32();
			Position = TrajectorySection.ReadVector(reader);
			Rotation = new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
			Velocity = TrajectorySection.ReadVector(reader);
			State = reader.ReadInt32();
			HasBall = reader.ReadBoolean();
			TimeStamp = reader.ReadInt64();
		}
	}

	public byte[] Pack()
	{
		MemoryStream stream = new MemoryStream();
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			writer.Write((int)ID);
			TrajectorySection.WriteVector(writer, Position);
			writer.Write(Rotation.x);
			writer.Write(Rotation.y);
			writer.Write(Rotation.z);
			writer.Write(Rotation.w);
			TrajectorySection.WriteVector(writer, Velocity);
			writer.Write(State);
			writer.Write(HasBall);
			writer.Write(TimeStamp);
		}
		return stream.ToArray();
	}
}
