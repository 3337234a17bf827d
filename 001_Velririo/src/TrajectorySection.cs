/*
 * Holds one piece of the ball's path and turns it into bytes and back. Pack writes four floats,
 * then four vectors of three floats each, then two booleans. The byte-array constructor reads them
 * in that same order, so a field added to one side must be added to the other at the same place.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// One piece of the ball's path: a parabola (ParabolaHeight above zero) or a ground slide, with the
/// wall it ends on. Packed to bytes so a kick can be sent over the network.
/// </summary>
public class TrajectorySection
{
	public float ParabolaHeight;
	public float TimeTotal;
	public float TimeStartDelta;
	public float TimeEndDelta;
	public Vector3 InitialVelocity;
	public Vector3 InitialPosition;
	public Vector3 FinalPosition;
	public Vector3 CollisionWallNormal;
	public bool HasCollision;
	public bool HasEnteredGoal;

	public TrajectorySection()
	{
	}

	/// <summary>
	/// Expects the 66 bytes Pack produces: 16 for the four floats, 48 for the vectors and 2 for the
	/// flags. A shorter array makes a read throw at the end of the stream.
	/// </summary>
	public TrajectorySection(byte[] p_data)
	{
		using (BinaryReader reader = new BinaryReader(new MemoryStream(p_data)))
		{
			ParabolaHeight = reader.ReadSingle();
			TimeTotal = reader.ReadSingle();
			TimeStartDelta = reader.ReadSingle();
			TimeEndDelta = reader.ReadSingle();
			InitialVelocity = ReadVector(reader);
			InitialPosition = ReadVector(reader);
			FinalPosition = ReadVector(reader);
			CollisionWallNormal = ReadVector(reader);
			HasCollision = reader.ReadBoolean();
			HasEnteredGoal = reader.ReadBoolean();
		}
	}

	public byte[] Pack()
	{
		MemoryStream stream = new MemoryStream();
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			writer.Write(ParabolaHeight);
			writer.Write(TimeTotal);
			writer.Write(TimeStartDelta);
			writer.Write(TimeEndDelta);
			WriteVector(writer, InitialVelocity);
			WriteVector(writer, InitialPosition);
			WriteVector(writer, FinalPosition);
			WriteVector(writer, CollisionWallNormal);
			writer.Write(HasCollision);
			writer.Write(HasEnteredGoal);
		}
		// ToArray still works on a MemoryStream that the writer's disposal has closed, which is
		// why the bytes are taken after the using block.
		return stream.ToArray();
	}

	public static Vector3 ReadVector(BinaryReader p_reader)
	{
		return new Vector3(p_reader.ReadSingle(), p_reader.ReadSingle(), p_reader.ReadSingle());
	}

	public static void WriteVector(BinaryWriter p_writer, Vector3 p_vector)
	{
		p_writer.Write(p_vector.x);
		p_writer.Write(p_vector.y);
		p_writer.Write(p_vector.z);
	}
}
