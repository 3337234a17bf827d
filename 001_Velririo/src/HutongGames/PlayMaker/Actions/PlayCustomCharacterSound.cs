/*
 * PlayMaker action that, on state entry, plays the chosen Type on the
 * CustomCharacterSoundComponent found on the owner or its children, then finishes at once.
 */
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CopaToon")]
	[Tooltip("Play a custom sound for given character")]
	public class PlayCustomCharacterSound : FsmStateAction
	{

		public CustomCharacterSoundComponent.CharacterSoundType Type;

		public override void OnEnter()
		{
			Owner.GetComponentInChildren<CustomCharacterSoundComponent>().Play(Type);
			Finish();
		}
	}
}
