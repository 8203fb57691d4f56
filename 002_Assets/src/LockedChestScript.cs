/*
 * A pickup that offers its locked chest rarity to the chest panel when the player enters it. It
 * counts the chest and removes itself only if the panel places it.
 */
using Assets.Scripts;
using Assets.Scripts.Services;
using Assets.Scripts.UI.LockedChests;
using UnityEngine;

public class LockedChestScript : MonoBehaviour
{
    [SerializeField]
    private LockedChestRarity _rarity;

    private bool _isPickedUp;

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (_isPickedUp || coll.gameObject.layer != (int)Layer.Player)
        {
            return;
        }

        // Set before the panel answers, so the chest is offered only once even if it is not placed
        // and stays in the scene.
        _isPickedUp = true;

        ChestPanel.Instance.SetNewChest(_rarity, isPlaced =>
        {
            if (isPlaced)
            {
                GameData.LockedChests.SetGatheredLockedChestsCountByRarity(_rarity,
                    GameData.LockedChests.GetGatheredLockedChestsCountByRarity(_rarity) + 1);
                Destroy(gameObject);
            }
        });
    }
}
