// Stand-in of the Unity engine API: Instantiate, a deep copy of a GameObject hierarchy as Unity's serializer makes it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly MethodInfo Memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null)
			{
				var copy = (Object)Memberwise.Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var clone = CloneHierarchy(sourceGo, map);
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Value is Component c && !(c is Transform)) FixFields(c, c.GetType(), map);
			clone.name = sourceGo.name + "(Clone)";

			var t = clone.transform;
			t.SetParent(parent, worldSpace);
			if (position.HasValue) t.position = position.Value;
			if (rotation.HasValue) t.rotation = rotation.Value;
			if (clone.activeInHierarchy && !clone.InAsset) Awaken(t);
			return original is GameObject ? (Object)clone : (Object)map[original];
		}

		static void Awaken(Transform t)
		{
			if (!t.gameObject.activeSelf) return;
			foreach (var c in t.gameObject.Components.ToArray()) EngineLoop.Awaken(c);
			foreach (var child in t.Children.ToArray()) Awaken(child);
		}

		static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0])
			{
				tag = source.tag,
				layer = source.layer,
			};
			go.ActiveSelfFlag = source.ActiveSelfFlag;
			map[source] = go;
			var st = source.transform;
			var t = go.transform;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			if (st is RectTransform sr && t is RectTransform tr)
			{
				tr.sizeDelta = sr.sizeDelta;
				tr.anchorMin = sr.anchorMin;
				tr.anchorMax = sr.anchorMax;
				tr.offsetMin = sr.offsetMin;
				tr.offsetMax = sr.offsetMax;
			}
			foreach (var c in source.Components)
			{
				if (c is Transform || c.IsDestroyed) continue;
				var cc = (Component)Memberwise.Invoke(c, null);
				ResetUnserialized(cc, c.GetType());
				cc.Attach(go);
				if (cc is Behaviour b) { b.Awoken = false; b.Started = false; b.EnableSent = false; }
				go.Components.Add(cc);
				map[c] = cc;
			}
			foreach (var child in st.Children)
			{
				var cgo = CloneHierarchy(child.gameObject, map);
				cgo.transform.SetParent(t, false);
			}
			return go;
		}

		/// <summary>As Unity's serializer: a script's fields that are not serialized start from the script's own initial values.</summary>
		static void ResetUnserialized(Component copy, Type type)
		{
			if (!typeof(MonoBehaviour).IsAssignableFrom(type)) return;
			var fresh = Activator.CreateInstance(type, true);
			for (var t = type; t != typeof(MonoBehaviour) && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Unserialized(f)) f.SetValue(copy, f.GetValue(fresh));
		}

		static bool Unserialized(FieldInfo f) => f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField), true);

		/// <summary>Points the copied fields at the copies: objects inside the hierarchy, serializable classes and collections.</summary>
		static void FixFields(object target, Type type, Dictionary<object, object> map)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.FieldType.IsValueType || f.FieldType == typeof(string) || target is MonoBehaviour && Unserialized(f)) continue;
					f.SetValue(target, Copy(f.GetValue(target), map));
				}
		}

		static object Copy(object value, Dictionary<object, object> map)
		{
			switch (value)
			{
				case null: return null;
				case string _: return value;
				case Delegate _: return null;
				case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
			}
			if (map.TryGetValue(value, out var done)) return done;
			var type = value.GetType();
			if (type.IsValueType) return value;
			if (value is Array array)
			{
				var copy = (Array)array.Clone();
				map[value] = copy;
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && type.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (var item in list) copy.Add(Copy(item, map));
				return copy;
			}
			// Generic dictionaries are copied entry by entry here, while Unity's serializer does
			// not store dictionaries, so a Unity clone gets the field's initial value instead.
			if (value is IDictionary dict && type.IsGenericType && type.Namespace == "System.Collections.Generic")
			{
				var copy = (IDictionary)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (DictionaryEntry e in dict) copy[Copy(e.Key, map)] = Copy(e.Value, map);
				return copy;
			}
			if (type.IsSerializable && !type.IsGenericType && type.Namespace?.StartsWith("System") != true)
			{
				var copy = Memberwise.Invoke(value, null);
				// Through the map, two fields that shared one instance still share its copy;
				// Unity's serializer stores such classes inline, so each field would get a copy of
				// its own.
				map[value] = copy;
				FixFields(copy, type, map);
				return copy;
			}
			return value;
		}
	}
}
