// Part of the PlayMaker stand-in: reads an FsmTemplate's JSON parts into a running Fsm: the variables,
// and each action (its class by name, a new instance, Reset, then the template's field values).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	internal static class FsmReader
	{
		private const string c_actionsNamespace = "HutongGames.PlayMaker.Actions.";
		private static readonly Dictionary<string, Type> s_actionTypes = new Dictionary<string, Type>();

		/// <summary>Adds the variables of {"ints": {name: value}, "floats": ..., "bools": ..., "strings": ...}.</summary>
		internal static void ReadVariables(string p_json, FsmVariables p_variables)
		{
			if (string.IsNullOrEmpty(p_json))
			{
				return;
			}
			using (JsonDocument document = JsonDocument.Parse(p_json))
			{
				foreach (JsonProperty kind in document.RootElement.EnumerateObject())
				{
					foreach (JsonProperty entry in kind.Value.EnumerateObject())
					{
						// Only these four kinds of variable are read, so a template cannot declare
						// a Vector3 or GameObject variable here, unlike PlayMaker's FsmVariables,
						// which also holds those and other types.
						NamedVariable variable = NewVariable(kind.Name);
						variable.Name = entry.Name;
						variable.UseVariable = true;
						variable.RawValue = JsonFields.Convert(entry.Value, variable.ValueType, null);
						p_variables.Add(variable);
					}
				}
			}
		}

		private static NamedVariable NewVariable(string p_kind)
		{
			switch (p_kind)
			{
				case "ints":
					return new FsmInt();
				case "floats":
					return new FsmFloat();
				case "bools":
					return new FsmBool();
				case "strings":
					return new FsmString();
				default:
					throw new InvalidOperationException("Unknown kind of FSM variables '" + p_kind + "'");
			}
		}

		/// <summary>Makes the action described by a JSON object {"type": "ClassName", "field": value, ...}.</summary>
		internal static FsmStateAction CreateAction(string p_json, Fsm p_fsm)
		{
			using (JsonDocument document = JsonDocument.Parse(p_json))
			{
				JsonElement data = document.RootElement;
				JsonElement typeName;
				if (data.ValueKind != JsonValueKind.Object || !data.TryGetProperty("type", out typeName))
				{
					throw new InvalidOperationException("An FSM action needs a \"type\": " + p_json);
				}
				FsmStateAction action = (FsmStateAction)Cloner.NewInstance(ActionType(typeName.GetString()));
				action.Init(p_fsm);
				action.Reset();
				Type type = action.GetType();
				foreach (JsonProperty property in data.EnumerateObject())
				{
					if (property.Name == "type")
					{
						continue;
					}
					FieldInfo field = type.GetField(property.Name, BindingFlags.Instance | BindingFlags.Public);
					if (field == null)
					{
						throw new InvalidOperationException("No field '" + property.Name + "' in " + type.FullName);
					}
					field.SetValue(action, ReadField(property.Value, field.FieldType, p_fsm));
				}
				FillUnset(action);
				return action;
			}
		}

		/// <summary>The action class: one of the stock actions' namespace first, else any type of that name.</summary>
		private static Type ActionType(string p_name)
		{
			Type type;
			if (s_actionTypes.TryGetValue(p_name, out type))
			{
				return type;
			}
			type = null;
			if (p_name.IndexOf('.') < 0)
			{
				try
				{
					type = Resources.TypeByName(c_actionsNamespace + p_name);
				}
				catch (InvalidOperationException)
				{
					type = null;
				}
			}
			if (type == null)
			{
				type = Resources.TypeByName(p_name);
			}
			if (!typeof(FsmStateAction).IsAssignableFrom(type) || type.IsAbstract)
			{
				throw new InvalidOperationException(p_name + " is not an FSM action");
			}
			s_actionTypes[p_name] = type;
			return type;
		}

		private static object ReadField(JsonElement p_value, Type p_type, Fsm p_fsm)
		{
			bool isNull = p_value.ValueKind == JsonValueKind.Null;
			if (p_type == typeof(FsmEvent))
			{
				string name = isNull ? null : p_value.GetString();
				return string.IsNullOrEmpty(name) ? null : p_fsm.GetEvent(name);
			}
			if (p_type == typeof(FsmOwnerDefault))
			{
				// Only "owner" or null is accepted, so every FsmOwnerDefault here targets the
				// FSM's owner, unlike PlayMaker's FsmOwnerDefault, which can also name a specific
				// GameObject.
				if (!isNull && (p_value.ValueKind != JsonValueKind.String || p_value.GetString() != "owner"))
				{
					throw new InvalidOperationException("An FsmOwnerDefault can only be \"owner\", not " + p_value.GetRawText());
				}
				return new FsmOwnerDefault();
			}
			string variableName = VariableName(p_value);
			if (p_type == typeof(FsmVar))
			{
				if (isNull)
				{
					return new FsmVar();
				}
				if (variableName == null)
				{
					throw new InvalidOperationException("An FsmVar needs {\"variable\": name}, not " + p_value.GetRawText());
				}
				return new FsmVar(Variable(p_fsm, variableName, typeof(NamedVariable)));
			}
			if (typeof(NamedVariable).IsAssignableFrom(p_type))
			{
				if (isNull)
				{
					return NoVariable(p_type);
				}
				if (variableName != null)
				{
					return Variable(p_fsm, variableName, p_type);
				}
				NamedVariable literal = (NamedVariable)Activator.CreateInstance(p_type);
				literal.RawValue = JsonFields.Convert(p_value, literal.ValueType, null);
				return literal;
			}
			return JsonFields.Convert(p_value, p_type, null);
		}

		private static string VariableName(JsonElement p_value)
		{
			JsonElement name;
			if (p_value.ValueKind == JsonValueKind.Object && p_value.TryGetProperty("variable", out name))
			{
				return name.GetString();
			}
			return null;
		}

		private static NamedVariable Variable(Fsm p_fsm, string p_name, Type p_type)
		{
			NamedVariable variable = p_fsm.Variables.Find(p_name);
			if (variable == null || !p_type.IsInstanceOfType(variable))
			{
				throw new InvalidOperationException("The FSM has no " + p_type.Name + " variable '" + p_name + "'");
			}
			return variable;
		}

		/// <summary>A field that asks for a variable and names none (IsNone).</summary>
		private static NamedVariable NoVariable(Type p_type)
		{
			NamedVariable none = (NamedVariable)Activator.CreateInstance(p_type);
			none.UseVariable = true;
			return none;
		}

		/// <summary>Variable, FsmVar and FsmOwnerDefault fields still null are set as the template
		/// would store them: none, and "use owner".</summary>
		private static void FillUnset(FsmStateAction p_action)
		{
			foreach (FieldInfo field in p_action.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (field.GetValue(p_action) != null)
				{
					continue;
				}
				if (typeof(NamedVariable).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
				{
					field.SetValue(p_action, NoVariable(field.FieldType));
				}
				else if (field.FieldType == typeof(FsmVar))
				{
					field.SetValue(p_action, new FsmVar());
				}
				else if (field.FieldType == typeof(FsmOwnerDefault))
				{
					field.SetValue(p_action, new FsmOwnerDefault());
				}
			}
		}
	}
}
