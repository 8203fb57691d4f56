/*
 * Shows a spell scroll pickup and hands its spell data to the player character on contact. Start
 * resolves the spell once, either a random available spell from the tower data or the serialized
 * type. It then sets the icon and a passive or active background colour. The trigger handler
 * passes that stored entry on, plays a vanish animation and disables the collider.
 */
using Assets.Scripts;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using UnityEngine;

public class ScrollItem : MonoBehaviour
{
    [SerializeField]
    private bool _isRandomSpell;
    [SerializeField]
    private SpellType _spellType;

    [SerializeField]
    private SpriteRenderer _icon;

    [SerializeField]
    private SpriteRenderer _backgroundImage;
    
    [SerializeField]
    private AudioClip _openSound;

    private SpellsData.DictionaryElement _spellData;

    private void Start()
    {
        _spellData = _isRandomSpell ? GameData.Tower.GetRandomAvailableSpellData() : SpellsData.GetElementBySpellType(_spellType);
        // If the lookup fails, _spellData stays null and the icon and colour keep their scene
        // values.
        if (_spellData == null)
        {
            if (_isRandomSpell)
            {
                Debug.LogError("Unable to get random available spell!");
            }
            else
            {
                Debug.LogError("Unable to get spell data for spell type: " + _spellType);
            }
            return;
        }
        _icon.sprite = _spellData.Value.Icon;
        _backgroundImage.color = _spellData.Value.IsPassive ? GameSettings.PassiveSpellBackgroundColor : GameSettings.ActiveSpellBackgroundColor;
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.layer == (int)Layer.Player)
        {
            GameController.PlayerCharacter.PickUpScroll(_spellData);
            
            GetComponent<Animator>().Play("ScrollItemDissapear");
            // Turning the collider off keeps later player contacts from picking the scroll up
            // again.
            GetComponent<BoxCollider2D>().enabled = false;

            //звук
            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                var audioSource = GetComponent<AudioSource>();
                if (audioSource != null)
                {
                    audioSource.PlayOneShot(_openSound);
                }
            }
        }
    }
}
