/*
 * A chest that opens once, when the player touches it or Open is called. It plays its animation
 * and sound and spills coins. If it is the tower gift chest, it may give a random locked
 * character. It then raises the static Opened event with the hero and a weapon type picked from
 * the hero's available weapons.
 */
using System;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.Services;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChestScript : MonoBehaviour
{
    public static event Action<ChestScript, CharacterController, WeaponType> Opened;

    public bool IsGiftTowerChest;
    public GameController GameController;

    [SerializeField] private int _coinsNum;
    [SerializeField] private int _coinValue = 1;
    [SerializeField] private AudioClip _openSound;

    private bool _isOpen;

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (_isOpen || coll.gameObject.layer != (int)Layer.Player)
        {
            return;
        }

        var hero = coll.gameObject.GetComponent<CharacterController>();
        if (hero != null)
        {
            Open(hero);
        }
    }

    public void Open(CharacterController hero)
    {
        if (_isOpen)
        {
            return;
        }

        _isOpen = true;
        GetComponent<Animator>().Play("Open");

        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            GetComponent<AudioSource>().PlayOneShot(_openSound);
        }

        if (_coinsNum > 0)
        {
            CoinPullScript.Instance.BigCoinSpawn(_coinsNum, transform.position, 1.8f, _coinValue);
        }

        gameObject.layer = 12;

        if (IsGiftTowerChest)
        {
            GameData.IsTowerGiftChestOpened = true;
            // The first two characters in the list are skipped, so only later ones can be given.
            var lockedCharacters = GameSettings.CharactersList.Skip(2).Where(c => !GameData.Characters.IsUnlocked(c.Id, false)).ToList();
            if (lockedCharacters.Count > 0)
            {
                GameController.ItemsManager.GiveArmor(lockedCharacters[Random.Range(0, lockedCharacters.Count)].Id, false, "TowerChest");
            }
        }

        var weapons = hero.AvailableWeapons.ToList();
        // WeaponType.None is sent when the hero has no available weapons. Integer Random.Range
        // excludes its upper bound, so the index stays in range.
        var weaponType = weapons.Count > 0 ? weapons[Random.Range(0, weapons.Count)].Type : WeaponType.None;
        Opened.SafeInvoke(this, hero, weaponType);
    }
}
