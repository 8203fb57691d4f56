// Stand-in of the Unity engine API: attributes and the serialization callback interface.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public abstract class PropertyAttribute : Attribute { }

	/// <summary>Components that AddComponent adds first, as Unity does.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public string componentMenu;
		public int componentOrder;
		public AddComponentMenu(string menuName, int order) { componentMenu = menuName; componentOrder = order; }
	}

	/// <summary>Callbacks around (de)serialization; JsonUtility calls them.</summary>
	public interface ISerializationCallbackReceiver
	{
		void OnAfterDeserialize();
	}
}

// Namespaces that game files import (a namespace exists only with a type in it).
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { }
}
