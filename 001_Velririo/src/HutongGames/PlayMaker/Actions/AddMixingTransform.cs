/*
 * On entering its state, this PlayMaker action restricts a named animation on the target
 * GameObject to a child transform path, optionally with that path's children, then finishes at
 * once. Reset supplies the defaults, with recursive on. If the GameObject, its Animation component
 * or the named clip is missing, the action ends without changes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Animation)]
	[Tooltip("Play an animation on a subset of the hierarchy. E.g., A waving animation on the upper body.")]
	public class AddMixingTransform : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Animation))]
		[Tooltip("The GameObject playing the animation.")]
		public FsmOwnerDefault gameObject;

		[RequiredField]
		[Tooltip("The name of the animation to mix. NOTE: The animation should already be added to the Animation Component on the GameObject.")]
		public FsmString animationName;

		[Tooltip("The mixing transform. E.g., root/upper_body/left_shoulder")]
		[RequiredField]
		public FsmString transform;

		[Tooltip("If recursive is true all children of the mix transform will also be animated.")]
		public FsmBool recursive;
		
		public override void Reset()
		{
			gameObject = null;
			animationName = string.Empty;
			transform = string.Empty;
			recursive = true;
		}
		
		public override void OnEnter()
		{
			DoAddMixingTransform();
			
			Finish();
		}
		
		private void DoAddMixingTransform()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			// The action does nothing here if either is missing, but OnEnter still calls Finish
			// afterwards.
			if (go == null || go.animation == null)
			{
				return;
			}
			
			// get the animation state
			var anim = go.animation;
			var animState = anim[animationName.Value];
			if (animState == null) 
			{
				return;
			}
			
			// Find takes a slash-separated path relative to this GameObject, such as
			// root/upper_body.
			var mixTransform = go.transform.Find(transform.Value);
			animState.AddMixingTransform(mixTransform, recursive.Value);
		}
	}
}
