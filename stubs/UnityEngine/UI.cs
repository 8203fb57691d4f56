// Stand-in of the Unity engine API: UnityEngine.UI (graphics, selectables, scroll rect, layout, canvas scaler, raycaster).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private Material m_Material;
		[SerializeField] internal bool m_RaycastTarget = true;

		public virtual Color color { get => m_Color; set => m_Color = value; }
		public virtual Material material { get => m_Material; set => m_Material = value; }
		public RectTransform rectTransform => transform as RectTransform;
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private float m_FillAmount = 1f;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

		/// <summary>Sizes the rect to the sprite's pixel size.</summary>
		public override void SetNativeSize()
		{
			if (m_Sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;
		public Texture texture { get => m_Texture; set => m_Texture = value; }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_Interactable = true;

		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
	}

	/// <summary>Keeps its value within [minValue, maxValue]; a change raises onValueChanged.</summary>
	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
		public virtual float value { get => m_Value; set => Set(value, true); }

		private void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
			if (m_Value == v) return;
			m_Value = v;
			if (sendCallback) m_OnValueChanged.Invoke(v);
		}
	}

	/// <summary>Keeps its scroll position and velocity; no content is laid out or moved.</summary>
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		private Vector2 m_NormalizedPosition;
		private Vector2 m_Velocity;
		private bool m_Dragging;

		public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
		public float horizontalNormalizedPosition { get => m_NormalizedPosition.x; set => m_NormalizedPosition.x = value; }
		public float verticalNormalizedPosition { get => m_NormalizedPosition.y; set => m_NormalizedPosition.y = value; }

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			m_Velocity = Vector2.zero;
			m_Dragging = true;
		}
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			float dt = Time.unscaledDeltaTime;
			// Velocity comes straight from the pointer delta over unscaled frame time; Unity's
			// ScrollRect instead moves the content on drag and works out velocity from the
			// content's movement in LateUpdate, then decays it with inertia.
			if (dt > 0f) m_Velocity = eventData.delta / dt;
		}
		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			m_Dragging = false;
		}
	}

	public abstract class LayoutGroup : UIBehaviour { }

	/// <summary>
	/// Only holds cell size and spacing; unlike Unity's, it positions no children.
	/// </summary>
	public class GridLayoutGroup : LayoutGroup
	{
		[SerializeField] private Vector2 m_CellSize = new Vector2(100, 100);
		[SerializeField] private Vector2 m_Spacing = Vector2.zero;
		public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
		public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
	}

	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] private float m_MatchWidthOrHeight;
		public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set => m_MatchWidthOrHeight = value; }
	}

	/// <summary>Finds the raycast-target graphics below it whose screen rect holds the pointer (screen-space canvas: world units are pixels).</summary>
	public class GraphicRaycaster : UIBehaviour
	{
		public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			var graphics = GetComponentsInChildren<Graphic>();
			var corners = new Vector3[4];
			// Hits come in reverse hierarchy order, with depth set to the hierarchy index and no
			// sorting; Unity sorts hits by canvas depth and also applies camera and blocking
			// settings.
			for (int i = graphics.Length - 1; i >= 0; i--)
			{
				var g = graphics[i];
				if (!g.m_RaycastTarget || !g.isActiveAndEnabled || g.rectTransform == null) continue;
				g.rectTransform.GetWorldCorners(corners);
				float xMin = corners.Min(c => c.x), xMax = corners.Max(c => c.x), yMin = corners.Min(c => c.y), yMax = corners.Max(c => c.y);
				var p = eventData.position;
				if (p.x < xMin || p.x > xMax || p.y < yMin || p.y > yMax) continue;
				resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, depth = i, index = resultAppendList.Count });
			}
		}
	}
}
