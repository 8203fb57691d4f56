/*
 * Enumerates the four worlds, each with a fixed integer value from 0 to 3.
 */
namespace Assets.Scripts.Game
{
    public enum WorldName
    {
        Volcano = 0,
        Summerland = 1,
        Tropics = 2,
        Ghostland = 3,
    }
}
