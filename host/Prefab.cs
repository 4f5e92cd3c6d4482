// The host's helpers for describing the game's prefabs (Engine.Shapes and Companions): reach a
// view's serialized fields and add the objects that its prefab holds.
using System.Reflection;
using UnityEngine;

namespace Host
{
	internal static class Prefab
	{
		/// <summary>
		/// Declared and inherited public fields are found, but private fields declared on a base
		/// class are not.
		/// </summary>
		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// Returns null for a name that does not match, and Get and Set then throw a
		/// NullReferenceException.
		/// </summary>
		internal static FieldInfo Field(Component owner, string field)
		{
			return owner.GetType().GetField(field, Fields);
		}

		/// <summary>
		/// Casts the stored value, so T must match the field's value.
		/// </summary>
		internal static T Get<T>(Component owner, string field)
		{
			return (T)Field(owner, field).GetValue(owner);
		}

		internal static void Set(Component owner, string field, object value)
		{
			Field(owner, field).SetValue(owner, value);
		}

		/// <summary>
		/// An empty RectTransform object; with false, the parent's world transform does not alter
		/// its local values.
		/// </summary>
		internal static Transform Holder(string name, Transform parent)
		{
			Transform holder = new GameObject(name, typeof(RectTransform)).transform;
			holder.SetParent(parent, false);
			return holder;
		}

		/// <summary>
		/// Unlike SceneBuilder.Under, the child object is created with a RectTransform.
		/// </summary>
		internal static T Under<T>(Transform parent, string name) where T : Component
		{
			T child = new GameObject(name, typeof(RectTransform)).AddComponent<T>();
			child.transform.SetParent(parent, false);
			return child;
		}

		/// <summary>
		/// Both Move overloads keep the child's local position, rotation and scale.
		/// </summary>
		internal static void Move(Component child, Transform parent)
		{
			child.transform.SetParent(parent, false);
		}

		internal static void Move(GameObject child, Transform parent)
		{
			child.transform.SetParent(parent, false);
		}
	}
}
