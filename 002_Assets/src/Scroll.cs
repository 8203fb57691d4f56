/*
 * Base component for spell scrolls. On Awake it looks up its settings in SpellsData by the
 * subclass's SpellType and fills its energy to capacity. Use spends energy and clears IsReady once
 * another use is unaffordable, while RestoreEnergy adds one point per call and sets it again; both
 * push the new energy to the scroll UI. Kill plays a hit sound and triggers a brief slow motion
 * from the third kill onward. Owner is set through Initialize and is used by the damage dealers.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.Services;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public abstract class Scroll : MonoBehaviour
{
    [SerializeField]
    private AudioSource _audioSource;

    [SerializeField]
    private AudioClip _hitSound;

    public int LevelDamageCoef;
    public Sprite ScrollSprite;
    public Sprite ScrollSpriteNoBackground;
    public bool IsReady;

    private SpellsData.DataContainer _spellData;

    public abstract SpellType SpellType { get; }

    public CharacterController Owner { get; private set; }
    protected AudioSource AudioSource => _audioSource;

    public bool IsPassive => _spellData.IsPassive;

    /// <summary>
    /// Scales base damage by tower power. For example, base 10, multiplier 0.1 and power 2 give 10
    /// * (1 + 0.2) = 12.
    /// </summary>
    public float Damage
    {
        get
        {
            return _spellData.Damage * (1 + GameSettings.PowerSpellDamageMultiplier * (int)GameData.Tower.Power);
        }
    }

    protected int KillCounter { get; set; }
    public float CastTimeout { get { return _spellData.CastTime; } }

    protected int Energy { get; private set; }

    protected int EnergyPerUsage
    {
        get { return _spellData.EnergyConsumption; }
    }

    protected virtual void Awake()
    {
        var spellDataElement = SpellsData.GetElementBySpellType(SpellType);
        // If the lookup fails, _spellData stays null and Energy stays 0, so any later member that
        // reads the settings will throw.
        if (spellDataElement == null)
        {
            Debug.LogError("Unable to find SpellData for spell: " + SpellType);
            return;
        }

        _spellData = spellDataElement.Value;
        Energy = _spellData.EnergyCapacity;
    }

    protected virtual void Start()
    {
    }

    public virtual void Use()
    {
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactHeavy);

        // Use does not check IsReady itself; the cost is subtracted unconditionally.
        Energy -= EnergyPerUsage;
        // For example, with capacity 3 and cost 1, the third use leaves 0, which is below 1, so
        // the scroll stops being ready.
        if (Energy < EnergyPerUsage)
        {
            IsReady = false;
        }
        GameController.Instance.UIController.ScrollInterface.UpdateEnergy(Energy, _spellData.EnergyCapacity, IsReady);
    }

    public virtual void Interrupt()
    {
    }

    public abstract void Cast();

    public abstract void BreakCast();

    public virtual void Initialize(CharacterController owner)
    {
        Owner = owner;
    }

    public void RestoreEnergy()
    {
        // Adds one point per call, never above capacity.
        if (Energy < _spellData.EnergyCapacity)
        {
            Energy += 1;
        }

        // Readiness returns as soon as one full use is affordable, even if the scroll is not yet
        // at capacity.
        if (Energy >= EnergyPerUsage)
        {
            IsReady = true;
        }
        GameController.Instance.UIController.ScrollInterface.UpdateEnergy(Energy, _spellData.EnergyCapacity, IsReady);
    }

    public virtual void Kill()
    {
        // KillCounter is never reset here. From the third kill on, each kill schedules timeScale
        // 0.2 after 0.1 s and a return to 1.0 after 0.3 s.
        KillCounter++;
        //slow motion
        if (KillCounter >= 3)
        {
            CoroutinesHolder.Instance.AfterSeconds(0.1f, () =>
            {
                Time.timeScale = 0.2f;
            });
            
            CoroutinesHolder.Instance.AfterSeconds(0.3f, () =>
            {
                Time.timeScale = 1.0f;
            });
        }
        //slow motion

        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(_hitSound);
        }
    }
}
