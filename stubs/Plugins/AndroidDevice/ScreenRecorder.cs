// Stand-in for the Android device side of screen recording (the MediaProjection consent dialog and the recorder): keeps each start and stop instead of recording.
using System;
using System.Collections.Generic;

namespace AndroidDevice
{
	public static class ScreenRecorder
	{
		/// <summary>Setting: the answer the user gives in the screen-capture consent dialog.</summary>
		public static bool UserConsents = true;

		public static bool IsRecording { get; private set; }
		/// <summary>Every start ("start:path") and stop, in order.</summary>
		public static readonly List<string> Log = new List<string>();

		public static void StartRecording(string filePath, Action<bool> onStarted)
		{
			IsRecording = UserConsents;
			if (IsRecording)
				Log.Add("start:" + filePath);
			onStarted(IsRecording);
		}

		public static void StopRecording()
		{
			if (!IsRecording)
				return;
			IsRecording = false;
			Log.Add("stop");
		}
	}
}
