// Stand-in of the Unity engine API: enums of the device (SystemLanguage, ScreenOrientation).
namespace UnityEngine
{
	public enum SystemLanguage
	{
		Chinese = 6, English = 10, Russian = 30, ChineseSimplified = 40, ChineseTraditional = 41
	}

	public enum ScreenOrientation
	{
		Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5
	}
}
