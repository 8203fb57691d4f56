// Stand-in for the "iOS Haptic Feedback" Unity plug-in: keeps each feedback asked instead of driving the Taptic Engine.
using System.Collections.Generic;
using UnityEngine;

public class iOSHapticFeedback : MonoBehaviour
{
	public enum iOSFeedbackType
	{
		ImpactLight,
		ImpactMedium,
		ImpactHeavy,
		Success,
		Warning,
		Failure
	}

	/// <summary>Every feedback triggered, in order (kept for tests to read).</summary>
	public static readonly List<iOSFeedbackType> Triggered = new List<iOSFeedbackType>();

	private static iOSHapticFeedback _instance;

	public static iOSHapticFeedback Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<iOSHapticFeedback>() ?? new GameObject("iOSHapticFeedback").AddComponent<iOSHapticFeedback>();
			}
			return _instance;
		}
	}

	public void Trigger(iOSFeedbackType feedbackType)
	{
		Triggered.Add(feedbackType);
	}
}
