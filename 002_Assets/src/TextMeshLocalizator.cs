/// <summary>
/// The localizer of a world-space TextMeshPro label (speech bubbles).
/// </summary>
public class TextMeshLocalizator : TextLocalizator
{
}
