// Stand-in for what Unity's serializer does to objects made from an asset (a scene object or a
// prefab): unassigned serialized fields are filled as the deserializer leaves them ("" for a
// string, empty lists and arrays, new [Serializable] instances, a child object named after the
// field for a GameObject or component field, a blank placeholder for art), and for
// Object.Instantiate, which clones an object tree with its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		private const int MaxDepth = 3;
		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<Component, int> depths = new Dictionary<Component, int>();

		internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		internal static IEnumerable<FieldInfo> SerializedOf(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || (IsEngineType(t) && !(f.Name.Contains("k__BackingField") && (t == typeof(Component) || t == typeof(Behaviour))))) yield return f;
				}
			}
		}

		public static void Fill(Component c)
		{
			int depth;
			depths.TryGetValue(c, out depth);
			depths.Remove(c);
			// A component destroyed while its asset is built (a nested prefab that replaced it) is not filled.
			if (IsEngineType(c.GetType()) || c.destroyed) return;
			if (LooksUi(c.GetType())) c.gameObject.AddComponent(typeof(RectTransform));
			foreach (var companions in Engine.Companions.Where(p => p.Key.IsInstanceOfType(c)))
			{
				foreach (Type t in companions.Value) if (c.gameObject.GetComponent(t) == null) c.gameObject.AddComponent(t);
			}
			FillFields(c, c.GetType(), c.gameObject, depth);
			if (c.gameObject.isAsset) foreach (var shape in Engine.Shapes.Where(p => p.Key.IsInstanceOfType(c))) shape.Value(c);
		}

		private static void FillFields(object target, Type type, GameObject owner, int depth)
		{
			foreach (FieldInfo f in SerializedOf(type))
			{
				if (f.GetValue(target) is object existing && !(existing is Object o && o.destroyed)) continue;
				object value = Make(f.FieldType, f.Name, owner, depth);
				if (value != null) f.SetValue(target, value);
			}
		}

		/// <summary>Fills the nulls that Unity's deserializer never leaves in a loaded data asset.</summary>
		public static void FillData(object target, int depth = 0)
		{
			if (target == null || depth > 10) return;
			foreach (FieldInfo f in SerializedOf(target.GetType()))
			{
				object value = f.GetValue(target);
				if (value == null)
				{
					value = Make(f.FieldType, f.Name, null, MaxDepth);
					if (value != null) f.SetValue(target, value);
				}
				else if (value is IEnumerable items && !(value is string))
				{
					foreach (object item in items) if (item != null && !item.GetType().IsValueType && !(item is Object && !(item is ScriptableObject))) FillData(item, depth + 1);
				}
				else if (!(value is string) && !value.GetType().IsValueType && (value is ScriptableObject || !(value is Object)))
				{
					FillData(value, depth + 1);
				}
			}
		}

		private static object Make(Type type, string fieldName, GameObject owner, int depth)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type.IsInterface || type.IsValueType) return null;
			if (owner == null && (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))) return null;
			// Unity leaves an unassigned GameObject or component reference null. Here, while depth
			// is below MaxDepth, a child object named after the field is made and, for a component
			// field, given that component.
			if (typeof(GameObject) == type)
			{
				return depth < MaxDepth ? Child(owner, fieldName, depth).gameObject : null;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (depth >= MaxDepth) return null;
				Transform child = Child(owner, fieldName, depth);
				if (typeof(Transform).IsAssignableFrom(type)) return child.gameObject.AddComponent(type);
				Component added = child.gameObject.AddComponent(type);
				depths[added] = depth + 1;
				return added;
			}
			// A data asset's reference to another asset that its data leaves out is null, as in Unity.
			if (owner == null && typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				if (depth < MaxDepth) FillFields(so, type, owner, depth + 1);
				return so;
			}
			// Unity leaves any other unassigned object reference null. Here the field gets a blank
			// instance of its own type, named after the field.
			if (typeof(Object).IsAssignableFrom(type)) return Resources.Placeholder(type, fieldName);
			// Unity builds nested [Serializable] instances down to a depth limit of ten. Here
			// depth must stay below MaxDepth (3) under an owner object, or below 8 for a data
			// asset, whose fills start at depth 3, so deeper nesting is left null.
			if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && depth < (owner == null ? MaxDepth + 5 : MaxDepth) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object instance = Activator.CreateInstance(type);
				FillFields(instance, type, owner, depth + 1);
				return instance;
			}
			return null;
		}

		private static Transform Child(GameObject owner, string fieldName, int depth)
		{
			var go = new GameObject(fieldName);
			if (owner.transform is RectTransform) go.AddComponent(typeof(RectTransform));
			go.transform.SetParent(owner.transform, false);
			return go.transform;
		}

		/// <summary>A view whose serialized fields hold UI parts lives on a UI object, with a RectTransform.</summary>
		private static bool LooksUi(Type type)
		{
			return SerializedOf(type).Select(f => f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : f.FieldType)
				.Any(t => t == typeof(RectTransform) || t.IsDefined(typeof(RequireComponent), true) && t.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>().Any(r => r.m_Type0 == typeof(RectTransform)));
		}

		// ---- Instantiate ----

		public static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return CloneAsset(original);
			var map = new Dictionary<object, object>();
			GameObject copy = null;
			Engine.Build(() =>
			{
				copy = CopyTree(source, map);
				copy.name = source.name + "(Clone)";
				if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
				foreach (var pair in map.ToList())
				{
					if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map, 0);
				}
			});
			return (Object)map[original];
		}

		private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name);
			if (source.transform is RectTransform) go.AddComponent(typeof(RectTransform));
			go.layer = source.layer;
			map[source] = go;
			Transform st = source.transform, dt = go.transform;
			map[st] = dt;
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			if (st is RectTransform sr && dt is RectTransform dr)
			{
				dr.sizeDelta = sr.sizeDelta;
				dr.anchorMin = sr.anchorMin;
				dr.anchorMax = sr.anchorMax;
				dr.pivot = sr.pivot;
			}
			foreach (Component c in source.components.Skip(1).Where(c => !c.destroyed))
			{
				Component added = go.AddComponentRaw(c.GetType());
				if (c is Behaviour b) ((Behaviour)added).enabled = b.enabled;
				map[c] = added;
			}
			foreach (Transform child in st.children.ToList())
			{
				if (child.gameObject.destroyed) continue;
				GameObject cc = CopyTree(child.gameObject, map);
				cc.transform.SetParent(dt, false);
			}
			go.SetActive(source.activeSelf);
			return go;
		}

		private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in SerializedOf(type))
			{
				f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
			}
		}

		private static object CopyValue(object value, Type declared, Dictionary<object, object> map, int depth)
		{
			if (value == null) return null;
			object mapped;
			if (map.TryGetValue(value, out mapped)) return mapped;
			Type type = value.GetType();
			if (value is Object || type.IsValueType || value is string || depth > 8) return value;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), type.GetElementType(), map, depth + 1), i);
				return copy;
			}
			if (value is IList list && type.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) copy.Add(CopyValue(item, type.GetGenericArguments()[0], map, depth + 1));
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(type);
				if (!IsEngineType(type)) CopyFields(value, copy, type, map, depth + 1);
				return copy;
			}
			// A value of a class that is not [Serializable] is handed over by reference, so the
			// clone and the original share it. Unity does not serialize such a field, so its
			// Instantiate does not carry it over.
			return value;
		}

		private static Object CloneAsset(Object original)
		{
			var copy = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, copy, original.GetType(), new Dictionary<object, object>(), 0);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		internal static void Reset() { depths.Clear(); }
	}
}
