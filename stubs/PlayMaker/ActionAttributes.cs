// Stand-in for PlayMaker's action attributes (ActionCategory, Tooltip, RequiredField, CheckForComponent,
// UIHint, HideTypeFilter) and their enums; they are read by the editor, so here they only mark.
using System;

namespace HutongGames.PlayMaker
{
	public enum ActionCategory
	{
		Actor,
		Animation,
		Debug,
		GameObject,
		Logic,
		Time
	}

	public enum UIHint
	{
		Variable
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActionCategoryAttribute : Attribute
	{
		public ActionCategoryAttribute(ActionCategory p_category)
		{
		}

		public ActionCategoryAttribute(string p_category)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string p_text)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RequiredFieldAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class CheckForComponentAttribute : Attribute
	{
		public CheckForComponentAttribute(Type p_type)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class UIHintAttribute : Attribute
	{
		public UIHintAttribute(UIHint p_hint)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideTypeFilterAttribute : Attribute
	{
	}
}
