/*
 * Layer numbers under Consts.Layers; two of them alias Layer values, so they follow that enum.
 */
namespace Assets.Scripts
{
    public static class Consts
    {
        public enum Layers
        {
            ProjectileLayerIndex = (int)Layer.Units,
            TriggerLayerIndex = (int)Layer.Boss,
            TriggerInteraction = 29,
        }
    }
}
