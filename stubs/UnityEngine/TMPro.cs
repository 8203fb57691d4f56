// Stand-in of the Unity engine API: TextMesh Pro text components (keep their text and colour).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] protected string m_text = "";
		public virtual string text { get => m_text; set => m_text = value; }
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TextMeshPro : TMP_Text { }
}
