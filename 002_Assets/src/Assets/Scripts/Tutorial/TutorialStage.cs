/*
 * Numbers each tutorial step explicitly, from None at 0 to AdventuresPortal at 14, so a step keeps
 * its value when members are reordered or added.
 */
namespace Assets.Scripts.Tutorial
{
    // Saved as an int: None must stay 0.
    public enum TutorialStage
    {
        None = 0,
        ReviveStartScreen = 1,
        ReviveGameOverScreen = 2,
        LockedChestSlots = 3,
        LockedChestInProgress = 4,
        KingsShop = 5,
        KingsShopComplete = 6,
        Followers = 7,
        Quests = 8,
        QuestsInProgress = 9,
        Helmets = 10,
        Tower = 11,
        TowerGetFreeSpell = 12,
        TowerWatchNewSpell = 13,
        AdventuresPortal = 14,
    }
}
