// Stand-in for the SmartFox client library's Room: a server room the client knows about.
#nullable disable
namespace Sfs2X.Entities
{
	public class Room
	{
		public int Id { get; private set; }
		public string Name { get; private set; }

		public Room(int id, string name)
		{
			Id = id;
			Name = name;
		}
	}
}
