namespace Assets.Scripts
{
    public static class Consts
    {
        /// <summary>
        /// Layers that projectiles test: monster triggers and colliders, and trigger interactions (ice, TNT).
        /// </summary>
        public enum Layers
        {
            ProjectileLayerIndex = (int)Layer.Units,
            TriggerLayerIndex = (int)Layer.Boss,
            TriggerInteraction = 29,
        }
    }
}
