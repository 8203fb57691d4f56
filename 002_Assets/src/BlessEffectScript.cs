/*
 * Keeps this effect on the player and drives a light ray and a particle system from a combo value
 * that decays over time. Each frame _curCombo rises to Combo.Points if that is higher, drops by
 * the elapsed seconds, and is capped at MaxCombo. Above 1 the ray plays "Appear" and the particles
 * turn on. Below 1, or on the player's death, they turn off and the ray plays "Hide". Once the
 * player or its cached transform is gone, the effect destroys itself.
 */
using Assets.Scripts.UI;
using UnityEngine;

public class BlessEffectScript : MonoBehaviour
{
    public CharacterController Player;
    Transform _transform;

    public float _curCombo;
    public float MaxCombo;

    Transform _crownTransform;

    Vector3 _baseCrownScale;

    public ParticleSystem _particles;

    public GameObject LightRay;
    SpriteRenderer _lightRaySpriteRenderer;
    Color _lightColor;
    Animator _lightRayAnim;
    bool _isLightAppeared;


    void Start()
    {
        _transform = transform;
        // LightRay must carry both a SpriteRenderer and an Animator, or these lookups return null.
        _lightRaySpriteRenderer = LightRay.GetComponent<SpriteRenderer>();
        _lightColor = _lightRaySpriteRenderer.color;
        _lightRayAnim = LightRay.GetComponent<Animator>();
    }

    void Update()
    {
        if (!Player || !Player.CachedTransform)
        {
            Destroy(gameObject);
            return;
        }

        if (!Player.IsDead)
        {
            _transform.position = Player.CachedTransform.position;

            // The combo only jumps up to match Combo.Points and then drains by one unit per
            // second. For example, after a peak of 5 with no higher points, it falls below 1 after
            // just over 4 seconds, which hides the effect.
            if (Combo.Points > _curCombo)
                _curCombo = Combo.Points;

            if (_curCombo > 0)
                _curCombo -= Time.deltaTime;

            if (_curCombo >= MaxCombo)
            {
                _curCombo = MaxCombo;
            }

            if (!_isLightAppeared && _curCombo > 1.0f)
            {
                _isLightAppeared = true;
                _lightRayAnim.Play("Appear");
                _particles.gameObject.SetActive(true);
            }
        }

        if (_isLightAppeared)
        {
            // Emission scales linearly with the combo, up to 300 at MaxCombo. For example, a combo
            // of 5 with a MaxCombo of 10 gives 150.
            _particles.emissionRate = (300f) * _curCombo / MaxCombo;
            // The combo is not updated while the player is dead, so the IsDead check is what hides
            // the effect on death.
            if (_curCombo < 1.0f || Player.IsDead)
            {
                _particles.gameObject.SetActive(false);
                _isLightAppeared = false;
                _lightRayAnim.Play("Hide");
            }
        }

        _particles.emissionRate = (300f) * _curCombo / MaxCombo;
    }
}
