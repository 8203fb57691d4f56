/*
 * Rarity tiers of locked chests, with a separate Tutorial tier at 0.
 */
namespace Assets.Scripts.UI.LockedChests
{
    public enum LockedChestRarity
    {
        Tutorial = 0,
        Common = 1,
        Rare = 2,
        Epic = 3,
    }
}
