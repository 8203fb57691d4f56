// Stand-in for the Android share chooser (an ACTION_SEND intent, with the plug-in side that writes an image to a file): keeps each item offered instead of showing the chooser.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AndroidDevice
{
	public static class ShareSheet
	{
		/// <summary>Every file shared, with its MIME type, in order.</summary>
		public static readonly List<KeyValuePair<string, string>> SharedFiles = new List<KeyValuePair<string, string>>();
		/// <summary>Every image shared, in order.</summary>
		public static readonly List<Texture> SharedImages = new List<Texture>();

		public static void ShareFile(string filePath, string mimeType, Action onClosed)
		{
			SharedFiles.Add(new KeyValuePair<string, string>(filePath, mimeType));
			onClosed();
		}

		public static void ShareImage(Texture image)
		{
			SharedImages.Add(image);
		}
	}
}
