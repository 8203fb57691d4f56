/// <summary>
/// Behaves exactly as TextLocalizator, under a separate component name.
/// </summary>
public class TextMeshLocalizator : TextLocalizator
{
}
