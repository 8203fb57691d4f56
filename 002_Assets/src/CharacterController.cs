/*
 * Drives a player character in a 2D side-scroller: it auto-hops along the ground, dashes right on
 * touch, bumps back off obstacles, wall-slides and jumps, dies and revives, and carries weapons
 * and spell scrolls. Static input events feed OnTouchStarted, OnTouchFinished and
 * OnForceTouchReceived, which set flags and timers. FixedUpdate reads those flags in a fixed
 * priority order and writes the Rigidbody2D velocity: scroll cast, dive, power bump, bump, dash,
 * vertical dash, then the idle hop and walk logic. Collision callbacks set the grounded and
 * wall-slide state, and the death methods fire the static Died event, which every instance answers
 * in OnDied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Enviroment;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Player.Characters;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.Player.Weapons.Axes;
using Assets.Scripts.Player.Weapons.Bombs;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Weapons;
using Assets.Scripts.Units;
using UnityEngine;

/// <summary>
/// Relies on Awake running before Start. Awake creates the weapons controller and CachedTransform,
/// and Start reads CachedTransform when it spawns the flash and the first scroll.
/// </summary>
public class CharacterController : Unit
{
    #region Inspector-assigned fields

    /// <summary>
    /// Horizontal speed that FixedUpdate applies while _moving is set and the character is not in
    /// the push phase.
    /// </summary>
    [SerializeField]
    private float _curMovingSpeed = 2;

    #endregion

    public string Name;
    public string Id;

    #region Public Properties and Methods

    /// <summary>
    /// When true, Dash returns at once, so touches do nothing except maybe queue _nextDash.
    /// </summary>
    public bool IsDashingDisabled
    {
        get;
        set;
    }

    /// <summary>
    /// Lazily filled: if no sprite was assigned in the inspector, the SpriteRenderer's current
    /// sprite is cached on first read and returned from then on.
    /// </summary>
    public Sprite PreviewSprite
    {
        get
        {
            if (_previewSprite)
            {
                return _previewSprite;
            }

            return _previewSprite = GetComponent<SpriteRenderer>().sprite;
        }
    }


    public event Action<CharacterController> Jumped;

    public event Action<CharacterController, Monster> PerformedAttack;

    /// <summary>
    /// Revived, Dashed, Died, Bumped and SpellUsed are static, so handlers receive events from
    /// every character and must check the sender.
    /// </summary>
    public static event Action<CharacterController> Revived;

    public static event Action<CharacterController> Dashed;

    public event Action OnBumpEnds;

    public static event Action<CharacterController> Died;

    public static event Action<CharacterController> Bumped;

    public static event Action<CharacterController, Scroll> SpellUsed;

    /// <summary>
    /// Starts the hop that ends each push phase. Clearing _pushing and setting _jumping stops
    /// FixedUpdate from calling Jump again until Ground runs on the next landing.
    /// </summary>
    public void Jump()
    {
        _pushing = false;
        _jumping = true;
        _isGrounded = false;
        // Velocity is zeroed first, so the impulse always gives the same jump height whatever the
        // body was doing.
        _rigidbody.velocity *= 0;
        _rigidbody.AddForce(new Vector2(0, VertForce));
        // Set by landing on layer 23 in CollDetection. It adds 0.6 of VertForce, so the jump gets
        // 1.6 times the normal force, and it is used up once.
        if (_baloonJump)
        {
            _rigidbody.AddForce(new Vector2(0, VertForce * 0.6f));
            _baloonJump = false;
        }

        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(_jumpSounds[UnityEngine.Random.Range(0, _jumpSounds.Count)]);
        }

        // Jumping resets the dash series, so the short cooldown in Dash only kicks in for long
        // chains of dashes between jumps.
        _dashSeriesCount = 0;
        Jumped.SafeInvoke(this);
    }

    /// <summary>
    /// Used instead of a dash while wall-sliding: 1.2 times VertForce straight up, with no balloon
    /// bonus, which it clears.
    /// </summary>
    private void WallJump()
    {
        _pushing = false;
        _jumping = true;
        _isGrounded = false;
        _rigidbody.velocity *= 0;
        _rigidbody.AddForce(new Vector2(0, VertForce * 1.2f));
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(_jumpSounds[UnityEngine.Random.Range(0, _jumpSounds.Count)]);
        }

        _dashSeriesCount = 0;
        Jumped.SafeInvoke(this);
        _baloonJump = false;
    }


    /// <summary>
    /// Starts a horizontal dash that FixedUpdate runs through its accelerate, cruise and decelerate
    /// phases. Sound, animation and trail play even when the wall-slide branch then turns the dash
    /// into a wall jump.
    /// </summary>
    public void Dash()
    {
        if (IsDashingDisabled)
        {
            return;
        }

        _anim.Play("Dash");

        _baloonJump = false;

        _curDashTime = 0;
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(_dashSounds[UnityEngine.Random.Range(0, _dashSounds.Count)]);
        }

        if (_particalTrail)
        {
            _particalTrail.Play();
        }

        // On a wall the dash never starts. A falling or still character wall-jumps, while a rising
        // one gets only the effects, and IsDashing stays false either way.
        if (_wallSlide)
        {
            if (_rigidbody.velocity.y <= 0)
            {
                WallJump();
            }

            return;
        }

        IsDashing = true;
        // The vertical speed is saved so it can be restored when the dash or bump ends, since the
        // dash overwrites velocity with a purely horizontal vector.
        PrevVertSpeed = _rigidbody.velocity.y;


        _dashSpeed = CommonCharactersParameters.DashSpeed;


        // Counts dashes since the last jump. The 16th and later ones set a 0.05 s cooldown, which
        // FixedUpdate counts down only in its idle branch, and touches during it only queue
        // _nextDash.
        _dashSeriesCount++;
        if (_dashSeriesCount > 15)
        {
            _dashCooldown = 0.05f;
        }

        Dashed.SafeInvoke(this);
    }

    /// <summary>
    /// A dash with no disable or wall-slide checks and twice the starting speed. _isBreakThrough
    /// makes the end of this dash or bump call _scroll.Interrupt, so _scroll must be set when it
    /// ends.
    /// </summary>
    public void Breakthrough()
    {
        _curDashTime = 0;
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(_dashSounds[UnityEngine.Random.Range(0, _dashSounds.Count)]);
        }

        IsDashing = true;
        PrevVertSpeed = _rigidbody.velocity.y;
        // Example: if DashSpeed is 10, the breakthrough starts at 20 and takes twice as long to
        // slow to zero at the same deceleration.
        _dashSpeed = CommonCharactersParameters.DashSpeed * 2;
        _dashSeriesCount++;
        if (_dashSeriesCount > 15)
        {
            _dashCooldown = 0.05f;
        }

        _isBreakThrough = true;
    }


    /// <summary>
    /// Attacks count only while dashing. Otherwise nothing plays and PerformedAttack is not raised.
    /// </summary>
    public void Attack(Monster monster)
    {
        if (!IsDashing)
        {
            return;
        }

        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(HitSound);
        }

        PerformedAttack.SafeInvoke(this, monster);
    }


    /// <summary>
    /// Needs an active scroll that is ready. SpellUsed is raised before Use, so handlers see the
    /// scroll in its pre-use state.
    /// </summary>
    public void UseScroll()
    {
        if (_scroll != null)
        {
            if (_scroll.IsReady)
            {
                SpellUsed.SafeInvoke(this, _scroll);
                _scroll.Use();
            }
        }
    }

    /// <summary>
    /// A frontal hit kills only while dashing and not invulnerable. A hit while walking or hopping
    /// is ignored here.
    /// </summary>
    public void FrontHit()
    {
        if (_invulnerability)
        {
            return;
        }

        // The death methods repeat the IsDead and invulnerability checks, so calling them directly
        // is also guarded.
        if (!IsDead && IsDashing)
        {
            DeathAhead();
            CameraScript.Shake();
        }
    }

    /// <summary>
    /// Blood plays before the IsDead check, so a hit from above on a dead body still plays the
    /// particles unless invulnerable.
    /// </summary>
    public void AboveHit() //Смерть при попадании сверху
    {
        if (_invulnerability)
        {
            return;
        }

        BloodDrops();
        if (!IsDead)
        {
            DeathAbove();
        }
    }

    /// <summary>
    /// Death from above stops the body dead, with no spin or knockback. The SlowMo that follows
    /// shows the freeze.
    /// </summary>
    public void DeathAbove()
    {
        if (IsDead)
        {
            return;
        }

        if (_invulnerability)
        {
            return;
        }

        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Failure);
        // Letting the body rotate again is undone by Revive, which sets fixedAngle back to true.
        _rigidbody.fixedAngle = false;
        IsDead = true;

        _anim.SetBool("DeathAbove", true);
        _rigidbody.velocity = new Vector2(0f, 0f);
        LastCry();
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(HitSound);
        }

        SpawnSparks();
        CameraScript.Shake();

        SlowMo();
        Died.SafeInvoke(this);
    }

    /// <summary>
    /// Frontal death: the body is stopped, then given a random torque of 0 to 199 and a horizontal
    /// force, so it tumbles.
    /// </summary>
    public void DeathAhead()
    {
        if (IsDead)
        {
            return;
        }

        if (_invulnerability)
        {
            return;
        }


        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Failure);
        SlowMo();
        _rigidbody.fixedAngle = false;
        IsDead = true;
        _rigidbody.velocity = new Vector2(0f, 0f);
        int torque = UnityEngine.Random.Range(0, 200);
        _rigidbody.AddTorque(torque);

        int horizontalForce = UnityEngine.Random.Range(0, -600);
        _rigidbody.AddForce(new Vector2(horizontalForce, 0));
        CameraScript.Shake();
        BloodDrops();
        LastCry();
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(HitSound);
        }

        SpawnSparks();

        Died.SafeInvoke(this);
    }

    /// <summary>
    /// Dropping out of the level while invulnerable does not kill: the character is revived at the
    /// current block instead.
    /// </summary>
    public void FallDeath()
    {
        if (IsDead)
        {
            return;
        }

        if (_invulnerability)
        {
            Revive();

            return;
        }


        _rigidbody.fixedAngle = false;

        IsDead = true;

        int torque = UnityEngine.Random.Range(0, 200);
        _rigidbody.AddTorque(torque);
        BloodDrops();

        // Unlike the other deaths there is no slow motion, sparks or hit sound. LevelController is
        // told about the fall before Died is raised.
        LevelController.Instance.FalligDef();

        LastCry();
        Died.SafeInvoke(this);
    }

    /// <summary>
    /// Knocks the character back after a dash hits something. Dash state is cleared, and
    /// FixedUpdate applies _bumpVectorSpeed for BumpTime seconds.
    /// </summary>
    public void Bump()
    {
        CameraScript.Shake();
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
        _curDashTime = 0;
        _dashSpeed = 0;
        IsDashing = false;
        _bumping = true;
        _rigidbody.velocity = new Vector2(0f, 0f);
        // An axe fires at the moment of the bump, while other ranged weapons fire when the bump
        // ends in FixedUpdate.
        if (Weapons.Active is Axe)
        {
            Weapons.Active.Use();
        }

        Bumped.SafeInvoke(this);
    }

    /// <summary>
    /// A stronger bump: FixedUpdate applies three times the bump velocity. The timer starts at
    /// 0.07, so it lasts 0.07 s less than BumpTime. It raises no Bumped event and no haptic
    /// feedback.
    /// </summary>
    public void PowerBump()
    {
        CameraScript.Shake();

        _curDashTime = 0;
        _dashSpeed = 0;
        IsDashing = false;
        _powerBumping = true;
        _curBumpTime = 0.07f;
        _rigidbody.velocity = new Vector2(0f, 0f);
    }

    /// <summary>
    /// Stay and Enter share one handler, so grounding and wall-slide checks run again on every
    /// physics step of contact.
    /// </summary>
    private void OnCollisionStay2D(Collision2D Coll)
    {
        CollDetection(Coll);
    }

    private void OnCollisionEnter2D(Collision2D Coll)
    {
        CollDetection(Coll);
    }


    private void CollDetection(Collision2D Coll)
    {
        if (IsDead)
        {
            return;
        }
        foreach (ContactPoint2D Contact in Coll.contacts)
        {
            // A contact normal pointing up means the other collider is below the character, which
            // is landing on it.
            if (Contact.normal.y > 0) //Коллизия сверху
            {
                if ((Coll.gameObject.layer == 21) || (Coll.gameObject.layer == 9)) //Падение на врага
                {
                    // While diving, touching layer 21 or 9 from above kills that object's Monster
                    // and returns, skipping Ground and any other contacts.
                    if (_dive)
                    {
                        Coll.gameObject.GetComponent<Monster>().Death(gameObject, WeaponType.None);
                        return;
                    }

                    HeadJump();
                }

                // Ground runs for any surface touched from below, including enemies after
                // HeadJump, so hopping off an enemy starts a normal push-and-jump cycle.
                Ground();

                if (Coll.gameObject.layer == 23) //Падение на пружины
                {
                    _baloonJump = true;
                }
            }

            // A contact on the right side counts as a wall only if the contact point is more than
            // 0.3 units above the character's pivot, so low steps and ledges don't start a wall
            // slide.
            if (Contact.normal.x < 0 &&
                Contact.point.y - 0.3f > CachedTransform.position.y) //Коллизия в сторону движения
            {
                if ((Coll.gameObject.layer == 8) && (!Coll.gameObject.CompareTag("Bridge")))
                {
                    WallSliding();
                }
            }
        }
    }

    /// <summary>
    /// Handles landing. A dive always ends here, even when already grounded, and _scroll must be
    /// set then because the dive is tied to a scroll.
    /// </summary>
    private void Ground()
    {
        if (_dive)
        {
            _dive = false;
            _scroll.Interrupt();
        }

        if (_isGrounded)
        {
            return;
        }

        // Skipping while moving upward keeps brushing contacts during a rising jump from counting
        // as a landing.
        if (_rigidbody.velocity.y > 0)
        {
            return;
        }

        _isGrounded = true;
        Dist = CachedTransform.position.x - StartX;
        _jumping = false;
        // Starts the push phase. FixedUpdate calls Jump once _curPushTime reaches PushTime, giving
        // the automatic hop cycle.
        _pushing = true;
        _curPushTime = 0;
        _anim.Play("Pushing");
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(LandSound);
        }
    }

    /// <summary>
    /// Only sets the flag. The slow slide is done in FixedUpdate, and OnCollisionExit2D from layer
    /// 8 clears it.
    /// </summary>
    private void WallSliding() //wall sliding
    {
        if (_wallSlide)
        {
            return;
        }

        _wallSlide = true;
    }

    /// <summary>
    /// Landing on an enemy with a bomb active tries to drop it.
    /// </summary>
    private void HeadJump()
    {
        if (Weapons.Active is Bomb)
        {
            ((Bomb)Weapons.Active).TryToDrop();
        }
    }

    private void OnCollisionExit2D(Collision2D Coll)
    {
        if (IsDead)
        {
            return;
        }
        // Closing Floor layer

        if (Coll.gameObject.layer == 8)
        {
            _wallSlide = false;
            // Leaving a layer 8 collider also sets the gravity scale to 3, whatever it was before.
            _rigidbody.gravityScale = 3;
        }
    }


    /// <summary>
    /// Layers 15 and 30 cause a frontal death, and layer 26 a fall death, which revives instead
    /// while invulnerable.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D myTrigger)
    {
        // Deathzone layer                           
        if ((myTrigger.gameObject.layer == 15) || (myTrigger.gameObject.layer == 30))
        {
            DeathAhead();
        }

        if (myTrigger.gameObject.layer == 26)
        {
            FallDeath();
        }
    }


    private void LastCry()
    {
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(SpeechControllerScript.HeroLastCriesStatic[
                UnityEngine.Random.Range(0, SpeechControllerScript.HeroLastCriesStatic.Count)]);
        }
    }

    /// <summary>
    /// The sparks are parented to the character and kept in _deathSparks, so Revive can destroy
    /// them.
    /// </summary>
    private void SpawnSparks()
    {
        _deathSparks = Instantiate(CommonCharactersParameters.DeathSparks);
        _deathSparks.SetParent(CachedTransform, false);
    }


    /// <summary>
    /// Spawns the eyes effect on the character and slows time to 0.1 with audio pitch 0.3. A
    /// callback on CoroutinesHolder restores both after 0.15 s. BigEyes is destroyed in Revive.
    /// </summary>
    private void SlowMo()
    {
        BigEyes = Instantiate(GameController.Instance.BigEyes, CachedTransform.position, Quaternion.identity);
        BigEyes.transform.parent = CachedTransform;
        BigEyes.transform.localPosition = new Vector3(0.11f, 0.35f, -0.1f);
        Time.timeScale = 0.1f;
        _audioSource.pitch = 0.3f;
        CoroutinesHolder.Instance.AfterSeconds(0.15f, () =>
        {
            Time.timeScale = 1f;
            _audioSource.pitch = 1f;
        });
    }

    private void BloodDrops()
    {
        if (!GameController.IsNoBlood)
        {
            WhiteParticles.Play();
        }
        else
        {
            WhiteParticles.Play();
        }
    }

    /// <summary>
    /// Only stops velocity and the dash flag. Dash timers and speed are left as they are.
    /// </summary>
    public void StopMovment()
    {
        _rigidbody.velocity = new Vector2(0f, 0f);
        IsDashing = false;
    }

    /// <summary>
    /// Ends any dash and switches to walking at _curMovingSpeed. It also clears the queued dash,
    /// touch and scroll-cast state, so a held touch does not go on to cast.
    /// </summary>
    public void WalkForward()
    {
        _moving = true;
        IsDashing = false;
        _curDashTime = 0;
        // Puts back the vertical speed saved at dash start, so an airborne character keeps falling
        // or rising as before.
        _rigidbody.velocity = new Vector2(0f, PrevVertSpeed);
        _dashSpeed = 0;
        // A breakthrough cut short here still interrupts its scroll, as it would at the end of the
        // dash.
        if (_isBreakThrough)
        {
            _scroll.Interrupt();
            _isBreakThrough = false;
        }

        Dist = CachedTransform.position.x - StartX;
        _nextDash = false;
        _isScrollCast = false;
        _isTouching = false;
        _touchTimer = 0;
        _scrollCastTimer = 0;
    }

    /// <summary>
    /// Keeps vertical velocity so gravity and jumps carry on.
    /// </summary>
    public void StopWalking()
    {
        _moving = false;
        _rigidbody.velocity = new Vector2(0, _rigidbody.velocity.y);
    }


    /// <summary>
    /// Only sets the flag. FixedUpdate then drives the body straight down, and Ground or an enemy
    /// below ends the dive.
    /// </summary>
    public void Dive()
    {
        _dive = true;
    }


    /// <summary>
    /// Also subscribed to LevelController.CurrentWorldName.Changed in Start. Worlds without color
    /// parameters fall back to the day-night sprite controller.
    /// </summary>
    public void AdjustColor(WorldName worldName)
    {
        var worldColorParams = CommonCharactersParameters.GetWorldColorParameters(worldName);
        if (worldColorParams == null)
        {
            GetComponent<DayNightSpritesController>().enabled = true;
            return;
        }

        GetComponent<DayNightSpritesController>().enabled = false;

        // IgnoreDayCycle characters keep their own colors once the day-night controller is
        // disabled.
        if (gameObject.tag == "IgnoreDayCycle")
        {
            return;
        }

        var color = worldColorParams.CharacterColor;
        GetComponent<SpriteRenderer>().color = color;
        Weapons.AdjustColor(worldColorParams.WeaponColor);

        _shortTrail.material.SetColor("_Color", color);
        var fx = gameObject.GetComponent<EffectController>();
        if (fx)
        {
            fx.AdjustColor(worldColorParams);
        }
    }

    public void PlayFlash()
    {
        _flashAnim.Play("Appear");
    }


    /// <summary>
    /// Spawns the scroll as a child of the character. Passive scrolls are kept in a list, and an
    /// active one replaces and destroys the current _scroll.
    /// </summary>
    public void PickUpScroll(SpellsData.DictionaryElement spellData)
    {
        var newScroll =
            Instantiate(spellData.Value.Scroll, CachedTransform.position, Quaternion.identity);
        newScroll.gameObject.transform.parent = CachedTransform;
        newScroll.gameObject.transform.localScale = new Vector3(1, 1, 1);
        newScroll.Initialize(this);

        // Passive scrolls skip the UI icon and do not touch _scroll or the cast state.
        if (spellData.Value.IsPassive)
        {
            _passiveSpells.Add(newScroll);

            return;
        }

        //если свиток активный
        GameController.Instance.UIController.ScrollInterface.SetSpellIcon(spellData);
        // Any cast or breakthrough in progress belonged to the old scroll, so both flags are
        // cleared with it.
        if (_scroll != null)
        {
            Destroy(_scroll.gameObject);
        }

        _scroll = newScroll;
        _isScrollCast = false;
        _isBreakThrough = false;
    }

    /// <summary>
    /// Destroys the active scroll object and all passive scroll objects, empties FlyingFollowers
    /// and hides the scroll UI.
    /// </summary>
    public void RemoveScroll()
    {
        if (_scroll != null)
        {
            Destroy(_scroll.gameObject);
        }

        // Walks the lists from the end so that removing items does not shift entries not yet
        // visited.
        if (FlyingFollowers.Count > 0)
        {
            for (int i = FlyingFollowers.Count - 1; i >= 0; i--)
            {
                var follower = FlyingFollowers[i];
                FlyingFollowers.Remove(follower);
            }
        }

        if (_passiveSpells.Count > 0)
        {
            for (int i = _passiveSpells.Count - 1; i >= 0; i--)
            {
                var scroll = _passiveSpells[i];
                _passiveSpells.Remove(scroll);
                Destroy(scroll.gameObject);
            }
        }

        GameController.Instance.UIController.ScrollInterface.Hide();
    }

    /// <summary>
    /// Refills the active scroll's energy.
    /// </summary>
    public void UpdateScrollCooldown()
    {
        if (_scroll)
        {
            _scroll.RestoreEnergy();
        }
    }


    /// <summary>
    /// Revives in two stages. It moves to the current block, or to its revive point if there is
    /// one, and deactivates the object. After 1.5 s a callback reactivates it a little lower and
    /// gives 5 s of invulnerability.
    /// </summary>
    public void Revive()
    {
        var targetPosition = LevelController.Instance.CurrentBlock.transform.position;
        // Revive points also call LevelController.BlockSet. Reviving at a plain block position
        // does not.
        if (LevelController.Instance.CurrentBlock.RevivePoint != null)
        {
            targetPosition = LevelController.Instance.CurrentBlock.RevivePoint.transform.position;
            LevelController.Instance.BlockSet();
        }

        IsDead = false;
        // Example: a revive point at (10, 4) puts the character at (11.5, 6), then after 1.5 s at
        // (11.5, 4.1). The light spawns at (11.5, 4).
        CachedTransform.position = new Vector3(targetPosition.x + 1.5f, targetPosition.y + 2f,
            CachedTransform.position.z);
        CachedTransform.rotation = Quaternion.identity;
        _rigidbody.angularVelocity *= 0;

        _rigidbody.velocity *= 0;
        _rigidbody.fixedAngle = true;
        if (BigEyes) Destroy(BigEyes.gameObject);

        if (_deathSparks) Destroy(_deathSparks.gameObject);

        // Marks that a revive has been used. OnDied reads this to decide between ending the game
        // and offering another revive.
        _isRevived = true;
        Instantiate(_reviveLight, targetPosition + new Vector3(1.5f, 0, 0), Quaternion.identity);


        // Scheduled on CoroutinesHolder, not on this object, which is deactivated right after.
        CoroutinesHolder.Instance.AfterSeconds(1.5f, () =>
        {
            gameObject.SetActive(true);
            _wallSlide = false;
            IsDashing = false;
            _bumping = false;
            _nextDash = false;
            _rigidbody.velocity *= 0;
            CachedTransform.position = new Vector3(targetPosition.x + 1.5f, targetPosition.y + 0.1f,
                CachedTransform.position.z);
            SetInvulnerability(5.0f);
            UiAudioManager.Instance.PlayThunderSound();
        });
        // Revived is raised at once, while the character is still hidden, not when it reappears.
        gameObject.SetActive(false);

        Revived.SafeInvoke(this);
    }

    /// <summary>
    /// Same hide-and-reappear effect as Revive, but in place. Position is read when the callback
    /// runs, so the character ends 1.5 units right and 0.1 up. There is no invulnerability and no
    /// Revived event.
    /// </summary>
    public void AdventuresTeleportation()
    {
        Instantiate(_reviveLight, CachedTransform.position + new Vector3(1.5f, 0, 0), Quaternion.identity);


        CoroutinesHolder.Instance.AfterSeconds(1.5f, () =>
        {
            gameObject.SetActive(true);
            _wallSlide = false;
            IsDashing = false;
            _bumping = false;
            _nextDash = false;
            _rigidbody.velocity *= 0;
            CachedTransform.position = new Vector3(CachedTransform.position.x + 1.5f,
                CachedTransform.position.y + 0.1f,
                CachedTransform.position.z);

            UiAudioManager.Instance.PlayThunderSound();
        });
        gameObject.SetActive(false);
    }


    /// <summary>
    /// Gives invulnerability for the given seconds, shown by an effect object that is created once
    /// and reused.
    /// </summary>
    public void SetInvulnerability(float time)
    {
        // A call while already invulnerable is ignored, so a second call cannot extend or shorten
        // the current period.
        if (_invulnerability)
        {
            return;
        }

        // Later calls reactivate and reparent the same effect object instead of making a new one.
        if (!Invulnerability)
        {
            Invulnerability = Instantiate(GameController.Instance.InvulnerabilityEffect,
                CachedTransform.position, Quaternion.identity);
        }
        else
        {
            Invulnerability.gameObject.SetActive(true);
        }

        Invulnerability.GetComponent<Transform>().parent = gameObject.transform;
        Invulnerability.GetComponent<Transform>().localScale = new Vector3(1f, 1f, 1f);

        _invulnerability = true;
        CoroutinesHolder.Instance.AfterSeconds(time, () =>
        {
            _invulnerability = false;
            if (Invulnerability)
            {
                Invulnerability.gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Returns whatever the weapons controller has active.
    /// </summary>
    public Weapon GetActiveWeapon()
    {
        return Weapons.Active;
    }

    #endregion

    #region Fields

#pragma warning disable 67
    [SerializeField]
    private Sprite _previewSprite;

    [SerializeField]
    private TrailRenderer _shortTrail;

    /// <summary>
    /// Upward impulse for Jump. WallJump uses 1.2 times this and a balloon jump 1.6 times.
    /// </summary>
    public float VertForce;
    /// <summary>
    /// Vertical velocity saved at dash start and put back when a dash or bump ends.
    /// </summary>
    public float PrevVertSpeed;

    /// <summary>
    /// Seconds since the dash began, compared with DashAccelerationTime and DashCruiseTime to pick
    /// the phase.
    /// </summary>
    private float _curDashTime;
    private float _dashSpeed;
    /// <summary>
    /// Dashes since the last jump, kept as a float. Above 15 it triggers _dashCooldown.
    /// </summary>
    private float _dashSeriesCount;
    /// <summary>
    /// Counts down in FixedUpdate's idle branch. While above zero, touches only queue a dash.
    /// </summary>
    private float _dashCooldown;
    private float _curBumpTime;
    public float BumpTime;
    /// <summary>
    /// A dash queued by a touch during a dash or cooldown. It runs when the dash ends, or in the
    /// idle branch once the cooldown is over and the finger is lifted.
    /// </summary>
    private bool _nextDash;

    public float BumpSpeed;

    [SerializeField]
    private bool _isGrounded;

    public bool _jumping;

    public bool IsDashing;

    public bool _bumping;

    private bool _powerBumping;

    private bool _moving;

    public bool _pushing;

    public float PushTime;
    /// <summary>
    /// Time in the current push phase, reset by Ground.
    /// </summary>
    private float _curPushTime;


    public bool StopShooting;

    private Animator _anim;

    public bool IsDead;

    /// <summary>
    /// X position at Start. Dist is measured from it.
    /// </summary>
    public float StartX;
    /// <summary>
    /// Horizontal distance from StartX, updated on landing, at dash end and in WalkForward.
    /// </summary>
    public float Dist;

    [SerializeField]
    private List<AudioClip> _jumpSounds;

    public AudioClip LandSound;
    [SerializeField]
    private List<AudioClip> _dashSounds;

    public AudioClip HitSound;


    private Rigidbody2D _rigidbody;

    /// <summary>
    /// Built once in Start from BumpSpeed, so changing BumpSpeed later does not change the bump.
    /// </summary>
    private Vector2 _bumpVectorSpeed;

    /// <summary>
    /// Lowest x velocity a normal bump may have: -22.
    /// </summary>
    private Vector2 _minBumpSpeed;

    private AudioSource _audioSource;

    [SerializeField]
    private GameObject _flashPrefab;

    private Animator _flashAnim;

    public ParticleSystem WhiteParticles;


    /// <summary>
    /// Set by right-side contact with a non-Bridge layer 8 collider. It turns dashes into wall
    /// jumps and slows falling to 0.5 while jumping.
    /// </summary>
    public bool _wallSlide;

    public bool _vertDashing;

    private GameObject BigEyes;


    private bool _isTouching;
    /// <summary>
    /// While set, FixedUpdate forces a downward velocity and CollDetection kills enemies landed on.
    /// </summary>
    private bool _dive;


    [SerializeField]
    private WeaponsController _weaponsPrefab;

    /// <summary>
    /// The instance created from _weaponsPrefab in Awake. All weapon calls go through it.
    /// </summary>
    private WeaponsController Weapons
    {
        get;
        set;
    }

    /// <summary>
    /// True while a held touch is charging the active scroll. FixedUpdate then zeroes velocity and
    /// skips all other movement.
    /// </summary>
    private bool _isScrollCast;
    private float _scrollCastTimer;

    /// <summary>
    /// Set when a force touch casts the scroll, and cleared by OnTouchFinished, so one press casts
    /// at most once and blocks the hold-to-cast path.
    /// </summary>
    private bool _isForceTouchUsed;


    [SerializeField]
    private Scroll _scroll;

    [SerializeField]
    private List<Scroll> _passiveSpells;

    /// <summary>
    /// Marks a dash started by Breakthrough. Whatever ends it next, dash end, bump end or
    /// WalkForward, calls _scroll.Interrupt and clears the flag.
    /// </summary>
    private bool _isBreakThrough;


    private float _touchTimer;

    [SerializeField]
    private ParticleSystem _particalTrail;


    [SerializeField]
    private GameObject _reviveLight;

    [SerializeField]
    private bool _invulnerability;

    [SerializeField]
    private GameObject Invulnerability;


    [SerializeField]
    private bool _isRevived;

    /// <summary>
    /// Read-only view of an inspector-set index.
    /// </summary>
    public int SerializationIndex => _serializationIndex;

    [SerializeField]
    private int _serializationIndex;

    /// <summary>
    /// Set in Awake and used everywhere instead of transform.
    /// </summary>
    public Transform CachedTransform
    {
        get; private set;
    }

    private Transform _deathSparks;
    public List<FlyingFollower> FlyingFollowers;
    /// <summary>
    /// Set by landing on layer 23 and used up by the next Jump. Dash and WallJump clear it.
    /// </summary>
    private bool _baloonJump = false;

    #endregion

    #region Unity Lifecycle

    /// <summary>
    /// Creates the weapons controller from the prefab and binds it to this character before the
    /// base Unit setup runs.
    /// </summary>
    protected override void Awake()
    {
        CachedTransform = GetComponent<Transform>();
        Weapons = Instantiate(_weaponsPrefab);
        Weapons.Initialize(this);
        base.Awake();
    }

    // Use this for initialization
    private void Start()
    {
        // Caches components and builds the bump vectors, then subscribes to world-change, input
        // and chest events. It spawns the flash effect, wires the weapon palette and equips the
        // spell chosen in GameData.Tower, if any.
        StartX = transform.position.x;
        _anim = GetComponent<Animator>();
        _bumpVectorSpeed = new Vector2(BumpSpeed, 0);
        _rigidbody = GetComponent<Rigidbody2D>();
        // Fixed at -22 to match the clamp checked in FixedUpdate's bump branch.
        _minBumpSpeed = new Vector2(-22, 0f);
        _audioSource = GetComponent<AudioSource>();
        // These are static events, and OnDestroy unsubscribes each handler added here, so a
        // destroyed character stops receiving them.
        LevelController.CurrentWorldName.Changed += AdjustColor;
        InputManager.TouchStarted += OnTouchStarted;
        InputManager.TouchFinished += OnTouchFinished;
        InputManager.ForceTouchReceived += OnForceTouchReceived;
        var flash = Instantiate(_flashPrefab, CachedTransform.position, Quaternion.identity);
        flash.transform.SetParent(CachedTransform);
        _flashAnim = flash.GetComponent<Animator>();
        WeaponPalette.Initialize(Weapons);
        ChestScript.Opened += ChestScriptOnOpened;
        Died += OnDied;
        _jumpSounds = UiAudioManager.Instance.GetHeroJumpSounds();
        _dashSounds = UiAudioManager.Instance.GetHeroDashSounds();
        // With no selected spell the character starts without a scroll. With an unknown spell the
        // error is logged and Start ends.
        if (GameData.Tower.SelectedSpellType.Value.HasValue)
        {
            var spellData = SpellsData.GetElementBySpellType(GameData.Tower.SelectedSpellType.Value.Value);
            if (spellData == null)
            {
                Debug.LogError("Unable to get SpellData for: " + GameData.Tower.SelectedSpellType.Value.Value);
                return;
            }

            var newScroll = Instantiate(spellData.Value.Scroll, CachedTransform.position,
                Quaternion.identity);
            newScroll.gameObject.transform.parent = CachedTransform;
            newScroll.Initialize(this);

            // Passive or active is decided as in PickUpScroll, but there is no UI icon update and
            // no scale reset.
            if (spellData.Value.IsPassive)
            {
                _passiveSpells.Add(newScroll);
            }
            else
            {
                _scroll = newScroll;
            }
        }
    }

    /// <summary>
    /// Mirrors every subscription made in Start.
    /// </summary>
    private void OnDestroy()
    {
        LevelController.CurrentWorldName.Changed -= AdjustColor;
        InputManager.TouchStarted -= OnTouchStarted;
        InputManager.TouchFinished -= OnTouchFinished;
        InputManager.ForceTouchReceived -= OnForceTouchReceived;
        ChestScript.Opened -= ChestScriptOnOpened;
        Died -= OnDied;
    }

    /// <summary>
    /// Died is static and this handler ignores its argument, so each live character reacts to any
    /// character's death.
    /// </summary>
    private void OnDied(CharacterController characterController)
    {
        // After one revive, a second death ends the game, except in Tropics and Ghostland, where a
        // revive is always offered again.
        if (_isRevived && LevelController.CurrentWorldName != WorldName.Tropics &&
            LevelController.CurrentWorldName != WorldName.Ghostland)
        {
            GameController.Instance.OnGameOver(true);

            return;
        }

        GameController.Instance.OfferRevive();
    }

    /// <summary>
    /// Level 0 starts at fixed coordinates. Higher levels start 0.7 left of the hero tower's peak
    /// connection.
    /// </summary>
    public void ResetPosition()
    {
        if (GameData.Tower.CurrentLevel.Value == 0)
        {
            CachedTransform.position = new Vector3(-2.55f, -3f, -0.1f);
        }
        else
        {
            var peakPosition = GameController.Instance.HeroTower.TowerPeak.Connection.transform.position;
            CachedTransform.position = new Vector3(peakPosition.x - 0.7f, peakPosition.y, -0.1f);
        }
    }

    /// <summary>
    /// Only a bomb from a layer 27 source kills the character. Every other damage source and type
    /// is ignored.
    /// </summary>
    public override void ReceiveDamage(GameObject source, WeaponType weaponType, float damageAmount)
    {
        if (weaponType == WeaponType.Bomb && source.layer == 27)
        {
            DeathAhead();
        }
    }

    /// <summary>
    /// Chest events are static, so chests opened by other characters are filtered out. An empty
    /// chest gives nothing, and a weapon is both taken and improved.
    /// </summary>
    private void ChestScriptOnOpened(ChestScript chestScript, CharacterController characterController, WeaponType weaponType)
    {
        if (characterController != this)
        {
            return;
        }

        if (weaponType == WeaponType.None)
        {
            return;
        }

        Weapons.TakeWeapon(weaponType);
        Weapons.ImproveWeapon(weaponType);
    }

    /// <summary>
    /// Touches on UI or other objects (a non-empty array), a dead character or a game not yet
    /// started are ignored.
    /// </summary>
    private void OnForceTouchReceived(GameObject[] touchedObjects)
    {
        if (IsDead || !GameController.isGameStarted || touchedObjects.Length > 0)
        {
            return;
        }

        // Casts the scroll at once without the hold timer. The flag blocks repeats until the touch
        // ends.
        if (!_isForceTouchUsed)
        {
            _isForceTouchUsed = true;
            UseScroll();
        }
    }

    /// <summary>
    /// A touch dashes at once if it can. During a dash or cooldown it queues one dash instead. It
    /// also starts the hold timer FixedUpdate uses for scroll casting.
    /// </summary>
    private void OnTouchStarted(GameObject[] touchedObjects)
    {
        if (IsDead || !GameController.isGameStarted || touchedObjects.Length > 0)
        {
            return;
        }

        _isTouching = true;
        _touchTimer = 0f;
        // Only one dash is queued however many touches arrive.
        if (IsDashing || _dashCooldown > 0)
        {
            _nextDash = true;
            return;
        }


        Dash();
    }

    /// <summary>
    /// _isTouching is cleared before the dead and game-started checks, so a hold never stays stuck
    /// on.
    /// </summary>
    private void OnTouchFinished()
    {
        _isTouching = false;
        if (IsDead || !GameController.isGameStarted)
        {
            return;
        }

        // Releasing after the hold reached the scroll's CastTimeout uses the scroll. An earlier
        // release breaks the cast and resets its timer.
        if (_scroll && _scrollCastTimer >= _scroll.CastTimeout && _scroll.IsReady)
        {
            _scrollCastTimer = 0f;
            _isScrollCast = false;
            UseScroll();
            if (_isForceTouchUsed)
            {
                _isForceTouchUsed = false;
            }
        }
        else
        {
            if (_isForceTouchUsed)
            {
                _isForceTouchUsed = false;
            }

            // Assumes _scroll is still set while a cast is in progress.
            if (_isScrollCast)
            {
                _scroll.BreakCast();
                _isScrollCast = false;
                _scrollCastTimer = 0f;
            }
        }
    }


    /// <summary>
    /// Empty, but virtual so subclasses can add per-frame logic.
    /// </summary>
    protected virtual void Update()
    {
    }

    /// <summary>
    /// Runs movement as a priority chain, and only the first matching state writes velocity each
    /// step: cast, dive, power bump, bump, horizontal dash, vertical dash, then idle. The dash
    /// cooldown only counts down in the idle state.
    /// </summary>
    private void FixedUpdate()
    {
        if (IsDead)
        {
            return;
        }

        if (_isTouching)
        {
            _touchTimer += Time.deltaTime;
            // A touch held longer than 0.2 s starts charging a ready scroll, unless a force touch
            // already used it. Example: at 0.02 s per step, charging begins on the 11th step.
            if (_touchTimer > 0.2f && !_isScrollCast && _scroll && _scroll.IsReady && !_isForceTouchUsed)
            {
                _isScrollCast = true;
                _scroll.Cast();
            }
        }

        // While charging, the character is frozen and no other movement state advances.
        if (_isScrollCast)
        {
            _scrollCastTimer += Time.fixedDeltaTime;
            _rigidbody.velocity *= 0;

            return;
        }

        // Dive speed builds from whatever _dashSpeed holds, growing by half of DashDeceleration
        // per second, straight down.
        if (_dive)
        {
            _dashSpeed += CommonCharactersParameters.DashDeceleration * 0.5f * Time.fixedDeltaTime;
            _rigidbody.velocity = new Vector2(0, -_dashSpeed);
        }
        else
        {
            if (_powerBumping)
            {
                // Power bump velocity is three times (BumpSpeed, 0) with no clamp. When the timer
                // runs out, vertical speed is restored, ranged weapons fire and OnBumpEnds is
                // raised.
                _curBumpTime += Time.fixedDeltaTime;
                _rigidbody.velocity = _bumpVectorSpeed * 3f;
                if (_curBumpTime >= BumpTime)
                {
                    _powerBumping = false;
                    _curBumpTime = 0;
                    _rigidbody.velocity = new Vector2(0, PrevVertSpeed);
                    // These weapons fire when a bump ends. Axe is left out because Bump already
                    // used it.
                    if ((Weapons.Active is Knives || Weapons.Active is Rockets
                                                  || Weapons.Active is ShurikensWeapon || Weapons.Active is Gun
                                                  || Weapons.Active is CannonWeapon || Weapons.Active is StakeGunWeapon
                        )
                    )
                    {
                        Weapons.Active.Use();
                    }

                    if (_isBreakThrough)
                    {
                        _scroll.Interrupt();
                        _isBreakThrough = false;
                    }

                    OnBumpEnds.SafeInvoke();
                }
            }
            else if (_bumping)
            {
                // Normal bump: velocity is held at (BumpSpeed, 0), clamped so x is not below -22.
                // Example: BumpSpeed -30 gives -22.
                _curBumpTime += Time.fixedDeltaTime;
                _rigidbody.velocity = _bumpVectorSpeed;
                if (_rigidbody.velocity.x < -22)
                {
                    _rigidbody.velocity = _minBumpSpeed;
                }

                if (_curBumpTime >= BumpTime)
                {
                    _bumping = false;
                    _curBumpTime = 0;
                    _rigidbody.velocity = new Vector2(0, PrevVertSpeed);
                    if ((Weapons.Active is Knives || Weapons.Active is Rockets
                                                  || Weapons.Active is ShurikensWeapon || Weapons.Active is Gun
                                                  || Weapons.Active is CannonWeapon || Weapons.Active is StakeGunWeapon
                        )
                    )
                    {
                        Weapons.Active.Use();
                    }

                    if (_isBreakThrough)
                    {
                        _scroll.Interrupt();
                        _isBreakThrough = false;
                    }

                    OnBumpEnds.SafeInvoke();
                }
            }
            else
            {
                // Horizontal dash: speed rises during the acceleration time, stays flat until the
                // cruise time, then falls until it reaches zero.
                if (IsDashing)
                {
                    _curDashTime += Time.fixedDeltaTime;
                    if (_curDashTime < CommonCharactersParameters.DashAccelerationTime)
                    {
                        _dashSpeed += CommonCharactersParameters.DashAcceleration * Time.fixedDeltaTime;
                    }
                    else if (_curDashTime > CommonCharactersParameters.DashCruiseTime)
                    {
                        _dashSpeed -= CommonCharactersParameters.DashDeceleration * Time.fixedDeltaTime;
                    }

                    // Vertical velocity is zero for the whole dash, so gravity has no effect until
                    // the dash ends.
                    _rigidbody.velocity = Vector2.right * _dashSpeed;

                    // Dash end: vertical speed is restored, the weapon fires (this list includes
                    // Axe and ThrowingSpears), a breakthrough scroll is interrupted, Dist is
                    // updated and a queued dash starts if there is no cooldown.
                    if (_dashSpeed <= 0)
                    {
                        IsDashing = false;
                        _curDashTime = 0;
                        _rigidbody.velocity = new Vector2(0, PrevVertSpeed);
                        _dashSpeed = 0f;
                        if ((Weapons.Active is Knives || Weapons.Active is Axe || Weapons.Active is ThrowingSpears ||
                             Weapons.Active is Rockets
                             || Weapons.Active is ShurikensWeapon || Weapons.Active is Gun ||
                             Weapons.Active is CannonWeapon || Weapons.Active is StakeGunWeapon
                        )
                        )
                        {
                            Weapons.Active.Use();
                        }

                        if (_isBreakThrough)
                        {
                            _scroll.Interrupt();
                            _isBreakThrough = false;
                        }


                        Dist = CachedTransform.position.x - StartX;
                        if (_nextDash && _dashCooldown <= 0)
                        {
                            Dash();
                            _nextDash = false;
                        }
                    }
                }
                else if (_vertDashing)
                {
                    // Vertical dash, set through the public _vertDashing. It builds speed at half
                    // the horizontal rate and, once its speed reaches zero, ends with a fixed
                    // upward speed of 10.
                    _curDashTime += Time.fixedDeltaTime;
                    if (_curDashTime < CommonCharactersParameters.DashAccelerationTime)
                    {
                        _dashSpeed += CommonCharactersParameters.DashAcceleration * 0.5f * Time.fixedDeltaTime;
                    }
                    else if (_curDashTime > CommonCharactersParameters.DashCruiseTime)
                    {
                        _dashSpeed -= CommonCharactersParameters.DashDeceleration * Time.fixedDeltaTime;
                    }

                    _rigidbody.velocity = new Vector2(0, _dashSpeed);

                    if (_dashSpeed <= 0)
                    {
                        _curDashTime = 0;
                        _rigidbody.velocity = new Vector2(0, 10);
                        _dashSpeed = 0;
                        _vertDashing = false;
                    }
                }
                else
                {
                    // Idle state: the cooldown counts down first. A queued dash starts only after
                    // the cooldown and once the finger is lifted.
                    if (_dashCooldown > 0)
                    {
                        _dashCooldown -= Time.fixedDeltaTime;
                    }
                    else if (_nextDash && !_isTouching)
                    {
                        _nextDash = false;
                        Dash();
                    }

                    // The grounded push phase triggers Jump when its timer reaches PushTime.
                    // Walking applies only outside the push phase.
                    if (_pushing && !_jumping)
                    {
                        _curPushTime += Time.fixedDeltaTime;
                        if (_curPushTime >= PushTime)
                        {
                            Jump();
                        }
                    }
                    else if (_moving)
                    {
                        _rigidbody.velocity = new Vector2(_curMovingSpeed, _rigidbody.velocity.y);
                    }

                    // A falling character on a wall slides down at a fixed 0.5 units per second.
                    if (_jumping && _wallSlide)
                    {
                        if (_rigidbody.velocity.y < 0)
                        {
                            _rigidbody.velocity = new Vector2(0, -0.5f);
                        }
                    }
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Filters out weapons whose Type is WeaponType.None.
    /// </summary>
    static Func<Weapon, bool> hasWeaponType = (Weapon w) => { return w.Type != WeaponType.None; };

    /// <summary>
    /// Lists weapons from the serialized prefab, not from the Weapons instance created in Awake.
    /// </summary>
    public IEnumerable<Weapon> AvailableWeapons => _weaponsPrefab.AvailableWeapons.Where(hasWeaponType);
}
