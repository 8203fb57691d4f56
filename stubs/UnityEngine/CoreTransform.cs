// Stand-in of the Unity engine API: Transform and RectTransform, a parent/child hierarchy with local and world positions.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> Children = new List<Transform>();
		Transform _parent;

		public Vector3 localPosition { get; set; } = Vector3.zero;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get => _parent;
			set => SetParent(value, true);
		}

		public Transform root => _parent == null ? this : _parent.root;
		public int childCount => Children.Count;
		public Transform GetChild(int index) => Children[index];
		public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			_parent?.Children.Remove(this);
			_parent = p;
			p?.Children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			EngineLoop.ActiveChanged(gameObject, wasActive);
		}

		internal void DetachFromParent()
		{
			_parent?.Children.Remove(this);
			_parent = null;
		}

		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
			set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		internal Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

		internal Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			var local = Quaternion.Inverse(rotation) * (p - position);
			var s = lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.Children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public int GetSiblingIndex() => _parent == null ? 0 : _parent.Children.IndexOf(this);
		public void SetSiblingIndex(int index)
		{
			if (_parent == null) return;
			_parent.Children.Remove(this);
			_parent.Children.Insert(Mathf.Clamp(index, 0, _parent.Children.Count), this);
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 offsetMin { get; set; }
		public Vector2 offsetMax { get; set; }
		/// <summary>
		/// The rect is always sizeDelta centred on the local origin; anchors and
		/// offsetMin/offsetMax play no part. In Unity the offsets are derived from anchoredPosition
		/// and sizeDelta, and the rect follows the pivot and anchors.
		/// </summary>
		public Rect rect => new Rect(-0.5f * sizeDelta.x, -0.5f * sizeDelta.y, sizeDelta.x, sizeDelta.y);

		public void GetWorldCorners(Vector3[] corners)
		{
			var r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
		}
	}
}
