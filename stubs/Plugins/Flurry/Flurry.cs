// Stand-in for the Flurry analytics Unity plug-in: keeps each event it is sent instead of posting it.
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
	public sealed class Flurry : MonoBehaviour
	{
		/// <summary>Every event logged (read by tests).</summary>
		public static readonly List<string> Events = new List<string>();

		private static Flurry _instance;

		public static Flurry Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<Flurry>() ?? new GameObject("Flurry").AddComponent<Flurry>();
				}
				return _instance;
			}
		}

		public void LogEvent(string eventName)
		{
			Events.Add(eventName);
		}
	}
}
