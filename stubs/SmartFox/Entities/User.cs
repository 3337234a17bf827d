// Stand-in for the SmartFox client library's User: a logged-in user; PlayerId is the player slot
// (1 or 2) in the game room the user last joined, 0 when not in one.
#nullable disable
namespace Sfs2X.Entities
{
	public class User
	{
		public int Id { get; private set; }
		public string Name { get; private set; }
		public int PlayerId { get; set; }

		public User(int id, string name)
		{
			Id = id;
			Name = name;
		}
	}
}
