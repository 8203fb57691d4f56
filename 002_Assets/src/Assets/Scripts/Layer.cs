/*
 * Unity layer indices; Consts.Layers aliases Units and Boss.
 */
namespace Assets.Scripts
{
    public enum Layer
    {
        Units = 9,
        Player = 16,
        Boss = 21,
    }
}
