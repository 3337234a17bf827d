// Stand-in for PlayMaker's FsmOwnerDefault: an action field naming its target GameObject. Templates are
// shared by many objects, so the only choice here is "use owner" (Fsm.GetOwnerDefaultTarget gives the owner).
namespace HutongGames.PlayMaker
{
	public class FsmOwnerDefault
	{
	}
}
