// Stand-in for the Unity engine's Instantiate: copies a GameObject tree with its components and their fields,
// and re-points references into the copied tree at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		// A behaviour without a parameterless constructor is still created, as the engine does.
		public static Component Create(Type type)
		{
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return (Component)Activator.CreateInstance(type, true);
			return (Component)RuntimeHelpers.GetUninitializedObject(type);
		}

		public static GameObject Clone(GameObject source, Transform parent)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> entry in new List<KeyValuePair<object, object>>(map))
			{
				if (entry.Key is Component && !(entry.Key is Transform))
					CopyFields(entry.Key, entry.Value, typeof(Component), map);
			}
			if (parent != null)
			{
				copy.transform.parentRef = parent;
				parent.children.Add(copy.transform);
			}
			if (copy.Live)
				Host.Activate(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelfFlag = source.activeSelfFlag;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component comp in source.components)
			{
				if (comp is Transform || comp.destroyed)
					continue;
				Component compCopy = Create(comp.GetType());
				compCopy.gameObjectRef = copy;
				if (comp is Behaviour)
					((Behaviour)compCopy).disabled = ((Behaviour)comp).disabled;
				copy.components.Add(compCopy);
				map[comp] = compCopy;
			}
			foreach (Transform child in source.transform.children)
			{
				Transform childCopy = CopyTree(child.gameObject, map).transform;
				childCopy.parentRef = copy.transform;
				copy.transform.children.Add(childCopy);
			}
			return copy;
		}

		static void CopyFields(object from, object to, Type stopAt, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(Behaviour) || t == typeof(MonoBehaviour))
					continue;
				// Every instance field is copied here, private unserialized fields and delegates
				// included. Unity's Instantiate copies only serialized fields and leaves the rest
				// at the values a new instance starts with.
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					field.SetValue(to, Map(field.GetValue(from), map));
			}
		}

		static object Map(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value is Delegate || value.GetType().IsPrimitive || value.GetType().IsEnum)
				return value;
			object mapped;
			if (map.TryGetValue(value, out mapped))
				return mapped;
			if (value is Object)
				return value;
			Type type = value.GetType();
			if (value is Array)
			{
				Array array = (Array)value;
				Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
				map[value] = arrayCopy;
				for (int i = 0; i < array.Length; i++)
					arrayCopy.SetValue(Map(array.GetValue(i), map), i);
				return arrayCopy;
			}
			if (value is IList && type.IsGenericType)
			{
				IList list = (IList)Activator.CreateInstance(type);
				map[value] = list;
				foreach (object item in (IList)value)
					list.Add(Map(item, map));
				return list;
			}
			if (value is IDictionary && type.IsGenericType)
			{
				IDictionary dict = (IDictionary)Activator.CreateInstance(type);
				map[value] = dict;
				foreach (DictionaryEntry entry in (IDictionary)value)
					dict[Map(entry.Key, map)] = Map(entry.Value, map);
				return dict;
			}
			if (type.IsValueType || (type.Attributes & TypeAttributes.Serializable) != 0)
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				if (!type.IsValueType)
					map[value] = copy;
				CopyFields(value, copy, typeof(object), map);
				return copy;
			}
			return value;
		}
	}
}
