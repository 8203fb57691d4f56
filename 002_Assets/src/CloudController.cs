/*
 * Shows and rewinds every listed MountainScript with Reset, or switches them all off with Hide.
 */
using UnityEngine;

public class CloudController : MonoBehaviour
{
	public MountainScript[] CloudList;

	private void Start()
	{
	}


    private void Update()
	{
	}

	public void Reset()
	{
		foreach (var curCloud in CloudList)
		{
			// Activation comes before GoToStart, so the reset acts on an active object.
			if (!curCloud.gameObject.activeSelf)
			{
				curCloud.gameObject.SetActive(true);
			}

			curCloud.GoToStart();
		}
	}

	public void Hide()
	{
		foreach (var curCloud in CloudList)
		{
			if (curCloud.gameObject.activeSelf)
			{
				curCloud.gameObject.SetActive(false);
			}
		}
	}
}
