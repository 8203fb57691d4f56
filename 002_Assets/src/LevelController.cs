/*
 * Moves a side-scrolling camera rig after the player character and streams level blocks ahead of
 * it across four worlds, whose name is kept in a static observable. Each frame, Update steers the
 * rig toward the character horizontally and vertically, or runs a scripted move instead: the zoom
 * to the hero and back, following a death fall, the intro glide and return, or a height
 * correction. When the character passes the current block's checkpoint, BlockCheck calls BlockSet.
 * BlockSet retires the previous block and attaches a new one at the exit of the block now under
 * the player, so two blocks are live at a time. Teleporting is timed: TeleportationBegining
 * schedules hero deactivation and then WorldTeleport, which clears the old world and builds the
 * first block of the new one. The Reset event returns everything to the opening Summerland block,
 * and SetRigidBody must run before Update can steer or BlockCheck can work.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Player.Followers;
using Assets.Scripts.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class LevelController : MonoSingleton<LevelController>
{
    /// <summary>
    /// Raised with WorldName.Volcano when the Volcano-to-Summerland branch of WorldTeleport
    /// finishes; no other shown code raises it.
    /// </summary>
    public static event Action<WorldName> WorldComplete;
    /// <summary>
    /// Raised once the one-second zoom toward the hero in Update ends, right after the armor UI is
    /// shown.
    /// </summary>
    public static event Action ZoomedIn;
    /// <summary>
    /// Raised once the one-second zoom back out ends, right after the start menu is shown.
    /// </summary>
    public static event Action ZoomedOut;

    /// <summary>
    /// Static, so every reader shares one current world. It starts at Summerland and
    /// GameControllerOnReset sets it back there. WorldTeleport reads it together with
    /// _teleportDestinationWorldName to choose a transition.
    /// </summary>
    private static readonly Observable<WorldName> _currentWorldName = new Observable<WorldName>(WorldName.Summerland);    
    private Transform _characterTransform;

    /// <summary>
    /// Rig position captured in Start; GameControllerOnReset moves the rig back here, except during
    /// the tutorial.
    /// </summary>
    public Vector3 StartPosition;
    public Transform CachedTransform { get; set; }
    public SpawnController SpawnController;

    /// <summary>
    /// Speed is only the fallback for the rare frame where the character sits exactly DistDelta
    /// behind the rig. CurSpeed is the horizontal speed Update recomputes and applies each frame.
    /// </summary>
    public float Speed;
    public float CurSpeed;
    /// <summary>
    /// Position read at the start of a movement step. The zoom steps set the position relative to
    /// it, so on those frames they replace the follow movement rather than adding to it.
    /// </summary>
    private Vector3 _curPos;

    /// <summary>
    /// LevelBlocksList is the pool of Summerland block instances, indexed like
    /// LevelBlocksListPrefs. Index 0 is the opening block, which is reset and shown again rather
    /// than destroyed. An empty slot is filled from the matching prefab the first time its index is
    /// drawn.
    /// </summary>
    public LevelBlock[] LevelBlocksList;
    public LevelBlock[] LevelBlocksListPrefs;
    /// <summary>
    /// Each PhaseBlock array lists the LevelBlocksList indexes allowed in one phase; Start copies
    /// them into Phases.
    /// </summary>
    public int[] PhaseBlock_1;
    public int[] PhaseBlock_2;
    public int[] PhaseBlock_3;
    public int[] PhaseBlock_4;
    /// <summary>
    /// Indexed by GameController.Instance.Phase, so the phase must stay within 0 to 9. Start points
    /// slots 3 to 9 at the same PhaseBlock_4 array, so every phase from 3 up draws from one set.
    /// </summary>
    public int[][] Phases = new int[10][];

    /// <summary>
    /// Indexes of the current and previous pooled block in the list the current world uses; 0 is
    /// the opening or entry block. SetCurBlock redraws CurBlock until it differs from PrevBlock, so
    /// the same pooled block never appears twice in a row.
    /// </summary>
    public int CurBlock;
    public int PrevBlock;

    /// <summary>
    /// While true outside Volcano, Update lifts the rig at 3 units per second. It stops 1.4 above
    /// the tower peak's connection, or at y -1.5 when the tower is empty. Reset sets it again;
    /// GameStart and ZoomToHero clear it.
    /// </summary>
    bool _isRising = true;
    float _vertSpeed;

    /// <summary>
    /// While set, Update skips the follow, zoom and zoom-out steps. Character death and
    /// ShowIntroBlock set it; revive, reset and EndIntro clear it.
    /// </summary>
    public bool _isGameOver;

    public MountainScript[] ThirdPlanIslands;
    /// <summary>
    /// Every background object spawned by ThirdPlanObjSet or by the Tropics teleport, kept so reset
    /// and teleports can destroy them.
    /// </summary>
    public List<MountainScript> CurThirdPlanIslands;

    private Rigidbody2D _playerRigidBody;

    public CloudController CloudController;

    /// <summary>
    /// IntroTimer counts down from the 5 seconds set by ShowIntroBlock while Update glides the rig
    /// toward IntroBlock's spot point.
    /// </summary>
    public LevelBlock IntroBlock;
    public float IntroTimer;
    bool _introGoBack;


    /// <summary>
    /// _heightDelta is the vertical gap allowed between the rig and the character's y plus
    /// _heighCorrectDelta before Update moves vertically. Reset loads the base pair and the Tropics
    /// teleport loads the tropics pair. A zoom sets _heightDelta to 8 and the zoom out restores it.
    /// </summary>
    [SerializeField]
    private float _heightDelta;
    [SerializeField]
    private float _heighCorrectDelta;

    [SerializeField]
    private float _baseHeightDelta;
    [SerializeField]
    private float _baseHeightCorrectDelta;

    [SerializeField]
    private float _tropicsHeightDelta;
    [SerializeField]
    private float _tropicsHeightCorrectDelta;

    /// <summary>
    /// Horizontal lead: the follow speed is zero when rig x equals character x plus DistDelta. For
    /// example, with DistDelta 4 and the character at x 10, the rig settles at x 14. Reset sets it
    /// to 1.5 or 4, GameStart to 4 or 6 (portrait or landscape), and a zoom to 0.6.
    /// </summary>
    public float DistDelta;
    /// <summary>
    /// Values saved by ZoomToHero, restored when the zoom out starts (distance) or finishes
    /// (height).
    /// </summary>
    float _baseHightDelta;
    public float _baseDistDelta;

    float _baseCamSize;
    public CameraScript CameraScript;
    public bool _zooming;
    public bool _zoomingOut;
    /// <summary>
    /// Zoom state set by ZoomToHero: the target point, the direction scaled by the x-y distance,
    /// the speed that grows by _zoomAccelearation each second, and the camera size change per
    /// second. ZoomOutHero reuses the same values in reverse.
    /// </summary>
    Vector3 _targetZoomPoint;
    float _zoomTimer;

    Vector3 _direction;
    Vector3 _normal;
    float _dirLength;
    float _zoomTime;
    float _speed;
    float _zoomAccelearation;
    float _cameSizeDelta;

    float _zoomOutTimer;

    /// <summary>
    /// Gain that turns the horizontal gap into speed. For example, FollowSpeed 2 with the rig 3
    /// units short of its settle point gives 6 units per second.
    /// </summary>
    public float FollowSpeed;

//---------Mine----------------------------------
    public LevelBlock[] UnlockableBlocks;
    /// <summary>
    /// Live instances parallel to UnlockableBlocks. Slot UnlockableBlockNum holds the active
    /// unlockable block, and slot 8 is also the landing block when returning from Volcano.
    /// </summary>
    public LevelBlock[] UnlockableBlocksInst;
    public LevelBlock[] SpellBlocks;
    /// <summary>
    /// 0 means no unlockable block is active. Reset and the Summerland-exit teleports index with
    /// its absolute value.
    /// </summary>
    public int UnlockableBlockNum;
    /// <summary>
    /// Read and cleared by the next SetCurBlock in Summerland, which then places an unlockable
    /// block instead of a pooled one.
    /// </summary>
    public bool IsUnlockableTime;

    /// <summary>
    /// Read by the next SetCurBlock in any world except Volcano, which places a boss block and
    /// advances the phase.
    /// </summary>
    public bool IsBossTime;
    /// <summary>
    /// The live boss instance, destroyed rather than pooled once it becomes the previous block. The
    /// prefab is chosen by phase from the BossBlock*Pref fields.
    /// </summary>
    public LevelBlock BossBlock;
    public LevelBlock BossBlockPref;
    public LevelBlock BossBlock2Pref;
    public LevelBlock BossBlock3Pref;
    public LevelBlock BossBlock4Pref;
    public LevelBlock BossBlock5Pref;
    public LevelBlock BossBlock6Pref;

    /// <summary>
    /// Rescue block placed right after a boss when a follower of the current phase is still locked;
    /// destroyed on reset and on leaving Summerland.
    /// </summary>
    LevelBlock _followerSaveBlock;

    /// <summary>
    /// When positive, the next unlockable block uses this index once instead of a random one, and
    /// it is then zeroed.
    /// </summary>
    public int NewTowerLevel;

    /// <summary>
    /// Armed by FalligDef. While the player is dead, Update follows the fall for one second,
    /// scaling vertical speed by the curve sampled at elapsed time.
    /// </summary>
    bool _isFalling;
    float _fallFollowTimer;
    public AnimationCurve _fallFollofSpeed;

    /// <summary>
    /// 0 selects a follower intro; n above 0 selects SpellBlocks[n - 1]. Update zeroes it once the
    /// rig reaches the spot point.
    /// </summary>
    int _introBlockN;

    /// <summary>
    /// While set, Update moves the rig's y at 1 unit per second into the band -1.05 to -0.95, then
    /// clears it.
    /// </summary>
    bool _isHeightCor;

    /// <summary>
    /// The block under the player and the one behind it. BlockCheck compares the character's x with
    /// _currentCPTransform, the checkpoint of CurrentBlock.
    /// </summary>
    public LevelBlock PreviousBlock;
    public LevelBlock CurrentBlock;
    Transform _currentCPTransform;

//--------------WORLDS-----------------------
    [SerializeField]
    private GameObject _windTrails;

    //------------------------EXTRA WORLD : VOLCANO

    [SerializeField]
    LevelBlock[] _volcanoBlocks_1;
    [SerializeField]
    LevelBlock _volcanoExitBlockPref;
    [SerializeField]
    LevelBlock _volcanoExitBlock;
    [SerializeField]
    LevelBlock[] _volcanoBlocksInsts;

    /// <summary>
    /// Counts blocks placed since entering Volcano; from the third placement on, SetCurBlock uses
    /// the exit block.
    /// </summary>
    int _volcanoLengthCounter;

    [SerializeField]
    MountainScript[] _volcanoThirdPlan;

    [SerializeField]
    PortalScript _portalFromSummerlandPref;
    [SerializeField]
    PortalScript _portalFromVolcanoPref;

    /// <summary>
    /// Set by TeleportationBegining and read by WorldTeleport when its delayed call runs.
    /// </summary>
    WorldName _teleportDestinationWorldName;


//---------------------------------------TROPICS

    [SerializeField]
    List<LevelBlock> _tropicsBlocksPrefList;
    [SerializeField]
    List<LevelBlock> _tropicsBlocksInst;

    [SerializeField]
    List<LevelBlock> _tropicsBossBlocksPrefs;

    [SerializeField]
    SeaController _seaPref;
    SeaController _seaInst;

    [SerializeField]
    MountainScript[] _tropicsThirdPlan;

    [SerializeField]
    float _tropicCloudsHeight;

    /// <summary>
    /// Read at the same index as _tropicsBlocksPrefList, so each mask must be at least as long as
    /// that list. Phase 1 applies below 100 points, phase 2 below 200, and phase 3 above that.
    /// </summary>
    [SerializeField]
    List<bool> _tropicsPhase1LevelBlocks;
    [SerializeField]
    List<bool> _tropicsPhase2LevelBlocks;
    [SerializeField]
    List<bool> _tropicsPhase3LevelBlocks;

//-----------------------------GHOSTVILLE

    [SerializeField]
    List<LevelBlock> _ghostTownBlocksPrefList;
    [SerializeField]
    List<LevelBlock> _ghostTownBlocksInst;

    [SerializeField]
    List<LevelBlock> _ghostTownBossBlocksPrefs;

    /// <summary>
    /// Same layout as the Tropics masks, applied to _ghostTownBlocksPrefList with the same point
    /// thresholds.
    /// </summary>
    [SerializeField]
    List<bool> _ghostTownPhase1LevelBlocks;
    [SerializeField]
    List<bool> _ghostTownPhase2LevelBlocks;
    [SerializeField]
    List<bool> _ghostTownPhase3LevelBlocks;

    [SerializeField]
    Moon _moonPref;
    Moon _moonInst;

    [SerializeField]
    GameObject _ghostvilleBatsParticles;

    /// <summary>
    /// Subscribes to static events. The subscriptions outlive this object unless OnDestroy removes
    /// them, so the two methods must stay paired.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        GameController.Reset += GameControllerOnReset;
        CharacterController.Died += CharacterControllerOnDied;
        CharacterController.Revived += CharacterControllerOnRevived;
    }

    public static Observable<WorldName> CurrentWorldName
    {
        get { return _currentWorldName; }
    }


    /// <summary>
    /// Fills the ten phase slots and starts on the opening block, whose checkpoint is the first one
    /// BlockCheck tests.
    /// </summary>
    void Start()
    {
        Phases[0] = PhaseBlock_1;
        Phases[1] = PhaseBlock_2;
        Phases[2] = PhaseBlock_3;
        Phases[3] = PhaseBlock_4;
        Phases[4] = PhaseBlock_4;
        Phases[5] = PhaseBlock_4;
        Phases[6] = PhaseBlock_4;
        Phases[7] = PhaseBlock_4;
        Phases[8] = PhaseBlock_4;
        Phases[9] = PhaseBlock_4;


        CachedTransform = transform;       
        CurSpeed = Speed;
        StartPosition = CachedTransform.position;

        CurrentBlock = LevelBlocksList[0];
        _currentCPTransform = LevelBlocksList[0].CheckPoint.transform;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameController.Reset -= GameControllerOnReset;
        CharacterController.Died -= CharacterControllerOnDied;
        CharacterController.Revived -= CharacterControllerOnRevived;
    }

	
	/// <summary>
	/// Runs the normal follow only while not game over; otherwise it runs the death-fall follow.
	/// The intro, return-to-player and height-correction steps below run regardless, each reading
	/// the position anew.
	/// </summary>
	void Update ()
    {
        if (!_isGameOver)
        {
            _curPos = CachedTransform.position;

            // Without a character transform, CurSpeed and _vertSpeed keep their last values and
            // the rig keeps moving with them.
            if (_characterTransform)
            {
                // The character is ahead of rig x minus DistDelta. With inertia on, speed is
                // proportional to the gap, so the rig eases in. With inertia off, it copies the
                // body's x velocity.
                if (_characterTransform.position.x - CachedTransform.position.x > -DistDelta)
                {
                    if (GameController.Instance.IsCameraInertionOn)
                        CurSpeed = FollowSpeed * (_characterTransform.position.x - CachedTransform.position.x + DistDelta);
                    else if (!GameController.Instance.IsCameraInertionOn)
                        CurSpeed = _playerRigidBody.velocity.x;
                }
                else if (_characterTransform.position.x < CachedTransform.position.x - DistDelta)
                {
                    // The character is behind the lead point, so the same formula gives a negative
                    // speed and the rig backs up toward it.
                    CurSpeed = 1f * FollowSpeed * (_characterTransform.position.x - CachedTransform.position.x + DistDelta);
                }
                else
                {
                    CurSpeed = Speed;
                }

                // Volcano skips both the rise and the vertical follow, so there _vertSpeed falls
                // through to 0.
                if (_isRising && CurrentWorldName != WorldName.Volcano)
                {
                    if (GameController.Instance.HeroTower.Tower.Count > 0)
                    {
                        // Rising ends once the rig is 1.4 above the tower peak's connection. On
                        // that frame _vertSpeed keeps its previous value.
                        if (CachedTransform.position.y >= GameController.Instance.HeroTower.TowerPeak.Connection.transform.position.y + 1.4f)
                        {
                            _isRising = false;
                        }
                        else
                        {
                            _vertSpeed = 3f;
                        }
                    }
                    else if (GameController.Instance.HeroTower.Tower.Count == 0)
                    {
                        if (CachedTransform.position.y >= -1.5f)
                        {
                            _isRising = false;
                        }
                        else
                        {
                            _vertSpeed = 3f;
                        }
                    }
                }
                else if (Mathf.Abs(_characterTransform.position.y + _heighCorrectDelta - CachedTransform.position.y) > _heightDelta &&
                         CurrentWorldName != WorldName.Volcano)
                {
                    // The character is above the band, so the rig climbs at 4. When the character
                    // is below and falling, the rig matches its fall speed; otherwise it drops at
                    // 4.
                    if (_characterTransform.position.y + _heighCorrectDelta > CachedTransform.position.y)
                    {
                        _vertSpeed = 4f;
                    }
                    else if (_playerRigidBody.velocity.y < 0)
                    {
                        _vertSpeed = _playerRigidBody.velocity.y;
                    }
                    else
                    {
                        _vertSpeed = -4f;
                    }
                }
                else
                {
                    _vertSpeed = 0f;
                }
            }

            // The zoom moves along _normal with speed growing by _zoomAccelearation per second.
            // Since that acceleration is twice the x-y distance, the distance covered after one
            // second is a·t²/2, equal to that distance. For example, 3 units gives acceleration 6,
            // and 6·1/2 = 3.
            if (_zooming)
            {
                _zoomTimer += Time.deltaTime;
                _speed += _zoomAccelearation * Time.deltaTime;
                CachedTransform.position = _curPos + _normal * Time.deltaTime * _speed;
                CameraScript.OrthographicSize += (_cameSizeDelta * Time.deltaTime);
                // After one second, the zoom stops and the shared zoom speed is zeroed so the zoom
                // out starts from rest.
                if (_zoomTimer >= 1f)
                {
                    _zooming = false;
                    Debug.Log("_zoomTimer " + _zoomTimer);
                    _zoomTimer = 0f;
                    _speed = 0f;

                    GameController.Instance.UIController.ShowArmor();

                    ZoomedIn.SafeInvoke();
                }
            }
            else
            {
                // Normal step: horizontal follow plus vertical speed, scaled by frame time.
                CachedTransform.position = _curPos + new Vector3(CurSpeed, _vertSpeed) * Time.deltaTime;
            }


            // Runs after the follow step and overwrites it from the same _curPos, so during the
            // zoom out only the reverse zoom motion applies.
            if (_zoomingOut)
            {
                _zoomOutTimer += Time.deltaTime;
                _speed += _zoomAccelearation * Time.deltaTime;
                CachedTransform.position = _curPos - _normal * Time.deltaTime * _speed;
                CameraScript.OrthographicSize += (_cameSizeDelta * Time.deltaTime);
                if (_zoomOutTimer >= 1f)
                {
                    _zoomingOut = false;
                    Debug.Log("_zoomOutTimer " + _zoomOutTimer);
                    _zoomOutTimer = 0f;
                    _speed = 0f;
                    _zoomTimer = 0f;
                    // Restores the vertical tolerance that ZoomToHero saved before setting it to
                    // 8.
                    _heightDelta = _baseHightDelta;

                    GameController.Instance.UIController.ShowStartMenu();

                    ZoomedOut.SafeInvoke();
                }
            }
        }
        else if (_isFalling && _isGameOver && GameController.PlayerCharacter && _characterTransform && GameController.PlayerCharacter.IsDead)
        {
            // Timer divided by 1 normalizes the curve input to 0..1 over the one-second follow.
            // Vertical speed is the body's y velocity times 1.3 times the curve value.
            _fallFollowTimer += Time.deltaTime;
            CachedTransform.position += new Vector3(_playerRigidBody.velocity.x, _playerRigidBody.velocity.y * 1.3f * _fallFollofSpeed.Evaluate(_fallFollowTimer / 1f)) * Time.deltaTime;
            if (_fallFollowTimer >= 1f)
            {
                _fallFollowTimer = 0f;
                _isFalling = false;
            }
        }


        // Glides toward the spot point at 2.5 times the remaining gap, slowing as it nears. For
        // example, 10 units away gives 25 units per second. If the timer runs out before the rig
        // is within 2 units, the glide stops without the intro pause.
        if (IntroTimer > 0f)
        {
            _curPos = CachedTransform.position;

            CurSpeed = 2.5f * (IntroBlock.SpotPoint.transform.position.x - CachedTransform.position.x);

            IntroTimer -= Time.deltaTime;

            CachedTransform.position = _curPos + new Vector3(CurSpeed, _vertSpeed) * Time.deltaTime;

            if (IntroBlock.SpotPoint.transform.position.x - CachedTransform.position.x < 2f)
            {
                GameController.Instance.UIController.IntroPause();
                // The share button and Go button appear only for spell intros, whose number is
                // above zero.
                if (_introBlockN > 0)
                {
                    GameController.Instance.UIController.ShowCustomShareButton();
                    GameController.IsGoButtonActive = true;
                }
                
                _introBlockN = 0;

                CurSpeed = 0f;
                GameController.Instance.IsIntroPause = true;
                IntroTimer = 0f;
            }
        }

        // Set by ReturnToBegin. The speed is negative while the rig is ahead of the player; within
        // 4 units, EndIntro runs and the return stops.
        if (_introGoBack)
        {
            _curPos = CachedTransform.position;

            CurSpeed = 2.5f * (GameController.PlayerCharacter.transform.position.x - CachedTransform.position.x);

            CachedTransform.position = _curPos + new Vector3(CurSpeed, _vertSpeed) * Time.deltaTime;

            if (CachedTransform.position.x - GameController.PlayerCharacter.transform.position.x < 4f)
            {
                EndIntro();

                _introGoBack = false;
                CurSpeed = 0f;
            }
        }

        if (_isHeightCor)
        {
            _curPos = CachedTransform.position;
            // Moves toward the -1.05 to -0.95 band at 1 unit per second and clears the flag once
            // inside it.
            if (_curPos.y > -0.95f)
            {
                CachedTransform.position = _curPos - Vector3.up * Time.deltaTime;
            }
            else if (_curPos.y < -1.05f)
            {
                CachedTransform.position = _curPos + Vector3.up * Time.deltaTime;
            }
            else
            {
                _isHeightCor = false;
            }

        }
    }


    /// <summary>
    /// Widens the horizontal lead for play (4 in portrait, 6 in landscape) and stops the opening
    /// rise.
    /// </summary>
    public void GameStart()
    {
        if (CameraScript.IsPortrait)
        {
            DistDelta = 4f;
        }
        else if (CameraScript.IsLandscape)
        {
            DistDelta = 6f;
        }

        _isRising = false;
    }

    public void HeightCorrect()
    {
        _isHeightCor = true;
    }

    public void StopVertCorrect()
    {
        _isHeightCor = false;
    }


    /// <summary>
    /// Handler for the game controller's Reset event. It restores Summerland, camera, height and
    /// distance settings, and the opening block. The teardown below the tutorial check runs only
    /// outside the tutorial.
    /// </summary>
    public void GameControllerOnReset()
    {
        // The sea and moon instances exist only after a Tropics or Ghostland teleport, so each is
        // checked before destroying.
        CurrentWorldName.Value = WorldName.Summerland;

        CameraScript.ResetCam();

        _heightDelta = _baseHeightDelta;
        _heighCorrectDelta = _baseHeightCorrectDelta;

        if (_seaInst != null)
        {
            Destroy(_seaInst.gameObject);
        }

        if (_moonInst != null)
        {
            Destroy(_moonInst.gameObject);
        }

        _ghostvilleBatsParticles.gameObject.SetActive(false);
        _windTrails.gameObject.SetActive(true);

        // Reset lead: 1.5 in portrait, 4 in landscape. If neither orientation flag is set,
        // DistDelta keeps its current value.
        if (CameraScript.IsPortrait)
        {
            DistDelta = 1.5f;
        }
        else if (CameraScript.IsLandscape)
        {
            DistDelta = 4f;
        }

        _isRising = true;

        _isGameOver = false;

        // The opening block is shown and reset first, so the checks below can skip it when
        // CurrentBlock or PreviousBlock still refers to it.
        LevelBlocksList[0].gameObject.SetActive(true);

        if (!GameController.Instance.IsTutorial)
            CachedTransform.position = StartPosition;

        SpawnController.MonstersReset();
        SpawnController.GoldFullDestroy();
        LevelBlocksList[0].ReturnToDefault();

        IsUnlockableTime = false;
        if (CurrentBlock != null && CurrentBlock != LevelBlocksList[0])
        {
            CurrentBlock.ReturnToDefault();
            CurrentBlock.gameObject.SetActive(false);
        }
        if (PreviousBlock != null && PreviousBlock != LevelBlocksList[0])
        {
            PreviousBlock.ReturnToDefault();
            PreviousBlock.gameObject.SetActive(false);
        }

        CurBlock = 0;
        PrevBlock = 0;

        // Destroys the active unlockable block; the loop below then destroys any remaining entries
        // in the array.
        if (UnlockableBlockNum != 0)
        {
            if (UnlockableBlocksInst[Mathf.Abs(UnlockableBlockNum)] != null)
            {
                Destroy(UnlockableBlocksInst[Mathf.Abs(UnlockableBlockNum)].gameObject);
            }
            UnlockableBlockNum = 0;
        }

        for (int i = 0; i <= UnlockableBlocksInst.Length - 1; i++)
        {
            if (UnlockableBlocksInst[i] != null)
            {
                Destroy(UnlockableBlocksInst[i].gameObject);
            }
        }

        // During the tutorial, background objects, clouds, boss and rescue blocks stay, and
        // CurrentBlock is not reassigned.
        if (GameController.Instance.IsTutorial) return;

        foreach (MountainScript item in CurThirdPlanIslands)
        {
            if (item)
            {
                Destroy(item.gameObject);
            }
        }
        CurThirdPlanIslands.Clear();

        if (CloudController.gameObject.activeSelf)
        {
            CloudController.Reset();
        }

        if (BossBlock)
        {
            Destroy(BossBlock.gameObject);
        }

        IsBossTime = false;

        if (_followerSaveBlock)
        {
            Destroy(_followerSaveBlock.gameObject);
        }

        // Leaves the opening block current, so the next BlockCheck tests its checkpoint.
        PreviousBlock = null;
        CurrentBlock = LevelBlocksList[0];
        _currentCPTransform = CurrentBlock.CheckPoint.transform;
    }

    /// <summary>
    /// Ignored after game over. The hero is hidden at 0.6 seconds and the world switch runs at 1.25
    /// seconds; both callbacks read state when they fire, so the destination stored last is still
    /// seen.
    /// </summary>
    public void TeleportationBegining(WorldName worldName)
    {
        if (GameController.Instance.isGameOver)
            return;

        GameController.isGameStarted = false;
        CoroutinesHolder.Instance.AfterSeconds(1.25f, () => { WorldTeleport(); });
        CoroutinesHolder.Instance.AfterSeconds(0.6f, () => { HeroDeactivation(); });

        _teleportDestinationWorldName = worldName;
    }

    /// <summary>
    /// Each of the four branches handles one source and destination pair; any other pair does
    /// nothing. They are separate ifs, but after one branch changes CurrentWorldName the later
    /// tests still fail, because the destination matches only one pair.
    /// </summary>
    public void WorldTeleport()
    {
        if (GameController.Instance.isGameOver)
            return;
        // Summerland to Volcano: tears down Summerland blocks, unlockable, boss, rescue,
        // background and clouds, then builds the volcano entry block.
        if (CurrentWorldName == WorldName.Summerland && _teleportDestinationWorldName == WorldName.Volcano)
        {
            GameController.isGameStarted = true;
            _windTrails.gameObject.SetActive(false);
            GameController.isGameStarted = false;

            SpawnController.MonstersReset();
            SpawnController.GoldFullDestroy();
            GameController.isGameStarted = true;

            IsUnlockableTime = false;
            if (UnlockableBlockNum != 0)
            {
                if (UnlockableBlocksInst[Mathf.Abs(UnlockableBlockNum)] != null)
                {
                    Destroy(UnlockableBlocksInst[Mathf.Abs(UnlockableBlockNum)].gameObject);
                }
                UnlockableBlockNum = 0;
            }

            if (CurBlock != 0)
            {
                LevelBlocksList[CurBlock].ReturnToDefault();
                LevelBlocksList[CurBlock].gameObject.SetActive(false);
            }
            if (PrevBlock != 0)
            {
                LevelBlocksList[PrevBlock].ReturnToDefault();
                LevelBlocksList[PrevBlock].gameObject.SetActive(false);
            }

            CurBlock = 0;
            PrevBlock = 0;

            foreach (MountainScript item in CurThirdPlanIslands)
            {
                if (item)
                {
                    Destroy(item.gameObject);
                }
            }
            CurThirdPlanIslands.Clear();

            if (CloudController.gameObject.activeSelf)
            {
                CloudController.Reset();
            }

            if (BossBlock)
            {
                Destroy(BossBlock.gameObject);
            }

            IsBossTime = false;

            if (_followerSaveBlock)
            {
                Destroy(_followerSaveBlock.gameObject);
            }

            PreviousBlock = null;
            CurrentBlock = LevelBlocksList[0];
            _currentCPTransform = CurrentBlock.CheckPoint.transform;

            // The entry block is placed under the character's x at y -100, and the rig and player
            // are moved onto it.
            CurrentBlock = Instantiate(_volcanoBlocks_1[0], new Vector3(_characterTransform.position.x, -100f, 0f), Quaternion.identity);
            transform.position = new Vector3(transform.position.x, CurrentBlock.transform.position.y + 0.5f, transform.position.z);
            _currentCPTransform = CurrentBlock.CheckPoint.transform;
            GameController.PlayerCharacter.transform.position = new Vector3(CurrentBlock.transform.position.x, 
                                                                            CurrentBlock.transform.position.y,
                                                                            GameController.PlayerCharacter.transform.position.z);
            // Arrival portal just below the block, destroyed after 4 seconds.
            PortalScript portal = InstantiateSummerlandToVolcanoPortal(_portalFromSummerlandPref, new Vector3(CurrentBlock.transform.position.x,
                                                                                               CurrentBlock.transform.position.y - 1f,
                                                                                               CurrentBlock.transform.position.z + 1f));
            Destroy(portal.gameObject, 4f);

            CurrentWorldName.Value = WorldName.Volcano;
            GameController.Instance.CameraScript.ResetCam();

            GameController.PlayerCharacter.gameObject.SetActive(false);
            GameController.PlayerCharacter.StopShooting = true;

            GameController.isGameStarted = false;

            _volcanoLengthCounter = 0;

            // The player stays hidden with shooting off until HeroActivation runs 0.75 seconds
            // later.
            CoroutinesHolder.Instance.AfterSeconds(0.75f, () => { HeroActivation(); });
        }
        // Volcano to Summerland: hides the two volcano blocks and lands on unlockable slot 8,
        // creating it on first use or moving the existing instance.
        if (CurrentWorldName == WorldName.Volcano && _teleportDestinationWorldName == WorldName.Summerland)
        {
            GameController.isGameStarted = true;
            _windTrails.gameObject.SetActive(true);
            GameController.isGameStarted = false;

            SpawnController.MonstersReset();
            SpawnController.GoldFullDestroy();
            GameController.isGameStarted = true;

            CurrentBlock.ReturnToDefault();
            CurrentBlock.gameObject.SetActive(false);
            PreviousBlock.ReturnToDefault();
            PreviousBlock.gameObject.SetActive(false);
            
            CurBlock = 0;
            PrevBlock = 0;

            foreach (MountainScript item in CurThirdPlanIslands)
            {
                if (item)
                {
                    Destroy(item.gameObject);
                }
            }
            CurThirdPlanIslands.Clear();

            if (CloudController.gameObject.activeSelf)
            {
                CloudController.Reset();
            }

            PreviousBlock = null;

            if (!UnlockableBlocksInst[8]) UnlockableBlocksInst[8] = InstantiateSummerlandBlock(UnlockableBlocks[8], new Vector3(_characterTransform.position.x, 0f, 0f));
                else
                {
                    UnlockableBlocksInst[8].transform.position = new Vector3(_characterTransform.position.x, 0f, 0f);
                }
            CurrentBlock = UnlockableBlocksInst[8];            
            CurrentBlock.gameObject.SetActive(true);
            // The rig and player both start 3 units left of the landing block's spot point, with
            // the rig 0.5 above it.
            transform.position = new Vector3(CurrentBlock.SpotPoint.transform.position.x - 3f, CurrentBlock.SpotPoint.transform.position.y + 0.5f, transform.position.z);
            _currentCPTransform = CurrentBlock.CheckPoint.transform;
            GameController.PlayerCharacter.transform.position = new Vector3(CurrentBlock.SpotPoint.transform.position.x - 3f,
                                                                            CurrentBlock.SpotPoint.transform.position.y,
                                                                            GameController.PlayerCharacter.transform.position.z);


            PortalScript portal = Instantiate(_portalFromVolcanoPref, new Vector3(GameController.PlayerCharacter.transform.position.x,
                                                                                               CurrentBlock.transform.position.y,
                                                                                               CurrentBlock.transform.position.z + 1f), Quaternion.identity);
            Destroy(portal.gameObject, 4f);

            CurrentWorldName.Value = WorldName.Summerland;
            GameController.Instance.CameraScript.ResetCam();

            GameController.PlayerCharacter.gameObject.SetActive(false);
            GameController.PlayerCharacter.StopShooting = false;

            GameController.isGameStarted = false;

            CoroutinesHolder.Instance.AfterSeconds(0.75f, () => { HeroActivation(); });

            // Raised last, after the world name is back to Summerland and the hero's reactivation
            // is scheduled.
            WorldComplete.SafeInvoke(WorldName.Volcano);
        }
        // Summerland to Tropics: same teardown, then clouds are hidden and the first tropics block
        // is placed at y 100 under the character.
        if (CurrentWorldName == WorldName.Summerland && _teleportDestinationWorldName == WorldName.Tropics)
        {
            GameController.isGameStarted = true;
            GameController.isGameStarted = false;

            SpawnController.MonstersReset();
            SpawnController.GoldFullDestroy();
            GameController.isGameStarted = true;

            IsUnlockableTime = false;
            if (UnlockableBlockNum != 0)
            {
                if (UnlockableBlocksInst[Mathf.Abs(UnlockableBlockNum)] != null)
                {
                    Destroy(UnlockableBlocksInst[Mathf.Abs(UnlockableBlockNum)].gameObject);
                }
                UnlockableBlockNum = 0;
            }

            if (CurBlock != 0)
            {
                LevelBlocksList[CurBlock].ReturnToDefault();
                LevelBlocksList[CurBlock].gameObject.SetActive(false);
            }
            if (PrevBlock != 0)
            {
                LevelBlocksList[PrevBlock].ReturnToDefault();
                LevelBlocksList[PrevBlock].gameObject.SetActive(false);
            }

            CurBlock = 0;
            PrevBlock = 0;
           
            foreach (MountainScript item in CurThirdPlanIslands)
            {
                if (item)
                {
                    Destroy(item.gameObject);
                }
            }

            CurThirdPlanIslands.Clear();
            if (CloudController.gameObject.activeSelf)
            {
                CloudController.Reset();
            }
            CloudController.Hide();

            if (BossBlock)
            {
                Destroy(BossBlock.gameObject);
            }

            IsBossTime = false;

            if (_followerSaveBlock)
            {
                Destroy(_followerSaveBlock.gameObject);
            }

            PreviousBlock = null;
            CurrentBlock = LevelBlocksList[0];
            _currentCPTransform = CurrentBlock.CheckPoint.transform;

            CurrentBlock = Instantiate(_tropicsBlocksPrefList[0], new Vector3(_characterTransform.position.x, 100f, 0f), Quaternion.identity);
            transform.position = new Vector3(transform.position.x, CurrentBlock.transform.position.y + 3f, transform.position.z);
            // Sea 2 below the first block; ThirdPlanObjSet later places tropics background objects
            // relative to it.
            _seaInst = Instantiate(_seaPref, CurrentBlock.transform.position + new Vector3(0f, -2f, 0f), Quaternion.identity);

            // Two background objects at x offsets 5 and 20 from the sea, at the configured cloud
            // height, registered so teardown removes them.
            MountainScript mountain1 = Instantiate(_tropicsThirdPlan[UnityEngine.Random.Range(0, _tropicsThirdPlan.Length)], _seaInst.transform.position + new Vector3(5f, _tropicCloudsHeight, 2f), Quaternion.identity);
            CurThirdPlanIslands.Add(mountain1);

            MountainScript mountain2 = Instantiate(_tropicsThirdPlan[UnityEngine.Random.Range(0, _tropicsThirdPlan.Length)], _seaInst.transform.position + new Vector3(20f, _tropicCloudsHeight, 2f), Quaternion.identity);
            CurThirdPlanIslands.Add(mountain2);

            _currentCPTransform = CurrentBlock.CheckPoint.transform;
            GameController.PlayerCharacter.transform.position = new Vector3(CurrentBlock.transform.position.x,
                                                                 CurrentBlock.transform.position.y,
                                                                 GameController.PlayerCharacter.transform.position.z);

            CurrentWorldName.Value = WorldName.Tropics;
            GameController.Instance.CameraScript.ResetCam();

            GameController.PlayerCharacter.gameObject.SetActive(false);
            GameController.isGameStarted = false;

            _volcanoLengthCounter = 0;

            // Instead of the delayed HeroActivation used for Volcano, the player's
            // AdventuresTeleportation runs right away.
            GameController.PlayerCharacter.AdventuresTeleportation();
            GameController.isGameStarted = true;

            MusicScript.Instance.TropicsStart();

            // Switches vertical tolerance to the tropics values until the next reset.
            _heightDelta = _tropicsHeightDelta;
            _heighCorrectDelta = _tropicsHeightCorrectDelta;
        }
        // Summerland to Ghostland: same teardown, first ghost town block at y 100, a moon at
        // offset (3, 6) from it, then bat particles and music.
        if (CurrentWorldName == WorldName.Summerland && _teleportDestinationWorldName == WorldName.Ghostland)
        {
            GameController.isGameStarted = true;
            GameController.isGameStarted = false;

            SpawnController.MonstersReset();
            SpawnController.GoldFullDestroy();
            GameController.isGameStarted = true;

            IsUnlockableTime = false;
            if (UnlockableBlockNum != 0)
            {
                if (UnlockableBlocksInst[Mathf.Abs(UnlockableBlockNum)] != null)
                {
                    Destroy(UnlockableBlocksInst[Mathf.Abs(UnlockableBlockNum)].gameObject);
                }
                UnlockableBlockNum = 0;
            }

            if (CurBlock != 0)
            {
                LevelBlocksList[CurBlock].ReturnToDefault();
                LevelBlocksList[CurBlock].gameObject.SetActive(false);
            }
            if (PrevBlock != 0)
            {
                LevelBlocksList[PrevBlock].ReturnToDefault();
                LevelBlocksList[PrevBlock].gameObject.SetActive(false);
            }

            CurBlock = 0;
            PrevBlock = 0;

            foreach (MountainScript item in CurThirdPlanIslands)
            {
                if (item)
                {
                    Destroy(item.gameObject);
                }
            }

            CurThirdPlanIslands.Clear();
            if (CloudController.gameObject.activeSelf)
            {
                CloudController.Reset();
            }

            if (BossBlock)
            {
                Destroy(BossBlock.gameObject);
            }

            IsBossTime = false;

            if (_followerSaveBlock)
            {
                Destroy(_followerSaveBlock.gameObject);
            }

            PreviousBlock = null;
            CurrentBlock = LevelBlocksList[0];
            _currentCPTransform = CurrentBlock.CheckPoint.transform;

            CurrentBlock = Instantiate(_ghostTownBlocksPrefList[0], new Vector3(_characterTransform.position.x, 100f, 0f), Quaternion.identity);
            transform.position = new Vector3(transform.position.x, CurrentBlock.transform.position.y + 3f, transform.position.z);

            _moonInst = Instantiate(_moonPref, CurrentBlock.transform.position + new Vector3(3f, 6f, 0f), Quaternion.identity);

            _currentCPTransform = CurrentBlock.CheckPoint.transform;
            GameController.PlayerCharacter.transform.position = new Vector3(CurrentBlock.transform.position.x,
                                                                 CurrentBlock.transform.position.y,
                                                                 GameController.PlayerCharacter.transform.position.z);
            
            CurrentWorldName.Value = WorldName.Ghostland;
            GameController.Instance.CameraScript.ResetCam();

            GameController.PlayerCharacter.gameObject.SetActive(false);
            GameController.isGameStarted = false;

            _volcanoLengthCounter = 0;

            GameController.PlayerCharacter.AdventuresTeleportation();
            GameController.isGameStarted = true;

            MusicScript.Instance.GhostvilleStart();
            _ghostvilleBatsParticles.gameObject.SetActive(true);
        }

    }


    /// <summary>
    /// First step of a teleport: white particles at the player, hide it, flash, and stop game play
    /// flags.
    /// </summary>
    void HeroDeactivation()
    {
        ParticlesManager.Instance.WhiteParticles(GameController.PlayerCharacter.CachedTransform.position, 20);
        GameController.PlayerCharacter.gameObject.SetActive(false);
        GameController.PlayerCharacter.PlayFlash();
        GameController.isGameStarted = false;
    }

    /// <summary>
    /// Last step of the Volcano teleports: shows the player again and resumes play.
    /// </summary>
    void HeroActivation()
    {
        GameController.PlayerCharacter.gameObject.SetActive(true);
        GameController.PlayerCharacter.PlayFlash();
        GameController.isGameStarted = true;
    }

    /// <summary>
    /// Caches the player's body and transform. Update does no character follow until this runs, and
    /// BlockCheck and teleports read them.
    /// </summary>
    public void SetRigidBody()
    {
        _playerRigidBody = GameController.PlayerCharacter.GetComponent<Rigidbody2D>();
        _characterTransform = GameController.PlayerCharacter.transform;
    }

    /// <summary>
    /// Moves on to a new block once the character's x passes the current block's checkpoint.
    /// </summary>
    public void BlockCheck()
    {
        if (_characterTransform.position.x > _currentCPTransform.position.x)
        {
            BlockSet();
        }
    }

    /// <summary>
    /// Order matters: RemovePrevBlock shifts CurrentBlock into PreviousBlock, so SetCurBlock can
    /// place the new block at that block's exit.
    /// </summary>
    public void BlockSet()
    {
        RemovePrevBlock();

        SetCurBlock();
    }

    /// <summary>
    /// Clears spawned monsters and gold, then retires the old previous block. Unlockable and boss
    /// instances are destroyed; pooled blocks are reset and hidden for reuse.
    /// </summary>
    void RemovePrevBlock()
    {
        SpawnController.MonstersDestroy();
        SpawnController.GoldDestroy();

        // Compared by reference to the active unlockable slot, so only the instance currently in
        // that slot counts as unlockable here.
        if (PreviousBlock != null && PreviousBlock == UnlockableBlocksInst[UnlockableBlockNum] &&
            UnlockableBlocksInst[UnlockableBlockNum] != null)
        {
            Destroy(UnlockableBlocksInst[UnlockableBlockNum].gameObject);
        }
        else if (PreviousBlock != null && PreviousBlock == BossBlock)
        {
            Destroy(BossBlock.gameObject);
        }
        else if (PreviousBlock != null)
        {
            PreviousBlock.ReturnToDefault();
            PreviousBlock.gameObject.SetActive(false);
        }

        // After this, CurBlock and PrevBlock are equal, which forces SetCurBlock's redraw loops to
        // pick a different index.
        if (CurrentBlock != null)
        {
            PreviousBlock = CurrentBlock;
        }

        PrevBlock = CurBlock;
    }

    /// <summary>
    /// Places the block after the current one, choosing by world. Outside Volcano, Tropics and
    /// Ghostland, the Summerland flags are checked in order: unlockable, then boss, then rescue,
    /// then a pooled phase block.
    /// </summary>
    void SetCurBlock()
    {
        if (CurrentWorldName == WorldName.Volcano)
        {
            // The counter is 1 on the first placement after arrival, so placements 1 and 2 draw
            // random volcano blocks and placement 3 onward uses the exit block.
            _volcanoLengthCounter++;
            if (_volcanoLengthCounter < 3)
            {
                // Random.Range with ints excludes the upper bound, so this draws indexes 1 to
                // Length-1, never the entry block at 0.
                while (CurBlock == PrevBlock)
                {
                    CurBlock = UnityEngine.Random.Range(1, _volcanoBlocks_1.Length);
                }
                // Lazily creates the pooled instance, then always moves it to the previous block's
                // exit, since a reused instance holds an old position.
                if (_volcanoBlocksInsts[CurBlock] == null) _volcanoBlocksInsts[CurBlock] = Instantiate(_volcanoBlocks_1[CurBlock],
                                                                                                       PreviousBlock.ExitPoint.transform.position, Quaternion.identity);
                CurrentBlock = _volcanoBlocksInsts[CurBlock];
                CurrentBlock.transform.position = PreviousBlock.ExitPoint.transform.position;

                CurrentBlock.gameObject.SetActive(true);
                _currentCPTransform = CurrentBlock.CheckPoint.transform;

                SpawnController.MonstersSet();
                SpawnController.GoldSet();
            }
            else
            {
                // The exit block is also created once and reused on later visits.
                if (_volcanoExitBlock == null) _volcanoExitBlock = Instantiate(_volcanoExitBlockPref, PreviousBlock.ExitPoint.transform.position, Quaternion.identity);
                CurrentBlock = _volcanoExitBlock;

                CurrentBlock.gameObject.SetActive(true);
                CurrentBlock.transform.position = PreviousBlock.ExitPoint.transform.position;
                _currentCPTransform = CurrentBlock.CheckPoint.transform;

                SpawnController.MonstersSet();
                SpawnController.GoldSet();
            }

            Debug.Log("Current block: " + CurrentBlock.name);
        }
        else if (CurrentWorldName == WorldName.Tropics)
        {
            if (IsBossTime)
            {
                // Tropics boss prefab by phase: up to 3 uses index 0, 4–5 index 1, 6 index 2, and
                // higher index 3. For example, phase 5 picks index 1.
                if (GameController.Instance.Phase <= 3)
                {
                    BossBlock = Instantiate(_tropicsBossBlocksPrefs[0], PreviousBlock.ExitPoint.transform.position, Quaternion.identity);
                }
                else if (GameController.Instance.Phase <= 5)
                {
                    BossBlock = Instantiate(_tropicsBossBlocksPrefs[1], PreviousBlock.ExitPoint.transform.position, Quaternion.identity);
                }
                else if (GameController.Instance.Phase <= 6)
                {
                    BossBlock = Instantiate(_tropicsBossBlocksPrefs[2], PreviousBlock.ExitPoint.transform.position, Quaternion.identity);
                }
                else
                {
                    BossBlock = Instantiate(_tropicsBossBlocksPrefs[3], PreviousBlock.ExitPoint.transform.position, Quaternion.identity);
                }
                CurrentBlock = BossBlock;
                IsBossTime = false;
                GameController.Instance.UpdatePhase();
            }
            else
            {
                // Collects the indexes the points-based phase mask allows for this run. The draw
                // below takes them from position 1 of this list onward, since the int range
                // excludes its upper bound.
                List<int> availableBlocks = new List<int>();

                if (GameController.Points < 100)
                {
                    for (int i = 0; i < _tropicsBlocksPrefList.Count; i++)
                    {
                        if (_tropicsPhase1LevelBlocks[i])
                        {
                            availableBlocks.Add(i);
                        }
                    }
                }
                else if (GameController.Points < 200)
                {
                    for (int i = 0; i < _tropicsBlocksPrefList.Count; i++)
                    {
                        if (_tropicsPhase2LevelBlocks[i])
                        {
                            availableBlocks.Add(i);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < _tropicsBlocksPrefList.Count; i++)
                    {
                        if (_tropicsPhase3LevelBlocks[i])
                        {
                            availableBlocks.Add(i);
                        }
                    }
                }

                while (CurBlock == PrevBlock)
                {
                    CurBlock = availableBlocks[UnityEngine.Random.Range(1, availableBlocks.Count)];
                }
                // Pooled like the volcano blocks: created on first draw and repositioned every
                // time.
                if (_tropicsBlocksInst[CurBlock] == null) _tropicsBlocksInst[CurBlock] = Instantiate(_tropicsBlocksPrefList[CurBlock],
                                                                                          PreviousBlock.ExitPoint.transform.position, Quaternion.identity);
                CurrentBlock = _tropicsBlocksInst[CurBlock];
            }

            // Both the boss and the pooled case end here, so the boss also gets placed, shown and
            // populated.
            CurrentBlock.transform.position = PreviousBlock.ExitPoint.transform.position;

            CurrentBlock.gameObject.SetActive(true);
            _currentCPTransform = CurrentBlock.CheckPoint.transform;

            SpawnController.MonstersSet();
            SpawnController.GoldSet();
        }
        else if (CurrentWorldName == WorldName.Ghostland)
        {
            if (IsBossTime)
            {
                // Ghostland boss selection: every phase branch uses prefab index 0.
                if (GameController.Instance.Phase <= 3)
                {
                    BossBlock = Instantiate(_ghostTownBossBlocksPrefs[0], PreviousBlock.ExitPoint.transform.position, Quaternion.identity);
                }
                else if (GameController.Instance.Phase <= 5)
                {
                    BossBlock = Instantiate(_ghostTownBossBlocksPrefs[0], PreviousBlock.ExitPoint.transform.position, Quaternion.identity);
                }
                else if (GameController.Instance.Phase <= 6)
                {
                    BossBlock = Instantiate(_ghostTownBossBlocksPrefs[0], PreviousBlock.ExitPoint.transform.position, Quaternion.identity);
                }
                else
                {
                    BossBlock = Instantiate(_ghostTownBossBlocksPrefs[0], PreviousBlock.ExitPoint.transform.position, Quaternion.identity);
                }
                CurrentBlock = BossBlock;
                IsBossTime = false;
                GameController.Instance.UpdatePhase();
            }
            else
            {
                List<int> availableBlocks = new List<int>();

                if (GameController.Points < 100)
                {
                    for (int i = 0; i < _ghostTownBlocksPrefList.Count; i++)
                    {
                        if (_ghostTownPhase1LevelBlocks[i])
                        {
                            availableBlocks.Add(i);
                        }
                    }
                }
                else if (GameController.Points < 200)
                {
                    for (int i = 0; i < _ghostTownBlocksPrefList.Count; i++)
                    {
                        if (_ghostTownPhase2LevelBlocks[i])
                        {
                            availableBlocks.Add(i);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < _ghostTownBlocksPrefList.Count; i++)
                    {
                        if (_ghostTownPhase3LevelBlocks[i])
                        {
                            availableBlocks.Add(i);
                        }
                    }
                }

                // Same redraw as Tropics, over the ghost town mask indexes.
                while (CurBlock == PrevBlock)
                {
                    CurBlock = availableBlocks[UnityEngine.Random.Range(1, availableBlocks.Count)];
                }
                if (_ghostTownBlocksInst[CurBlock] == null)
                    _ghostTownBlocksInst[CurBlock] = Instantiate(_ghostTownBlocksPrefList[CurBlock],
                                                                                          PreviousBlock.ExitPoint.transform.position, Quaternion.identity);
                CurrentBlock = _ghostTownBlocksInst[CurBlock];
            }

            CurrentBlock.transform.position = PreviousBlock.ExitPoint.transform.position;

            CurrentBlock.gameObject.SetActive(true);
            _currentCPTransform = CurrentBlock.CheckPoint.transform;

            SpawnController.MonstersSet();
            SpawnController.GoldSet();
        }
        else if (IsUnlockableTime)
        {
            // A pending tower level forces its index once; otherwise a random index is used.
            if (NewTowerLevel > 0)
            {
                UnlockableBlockNum = NewTowerLevel;
                NewTowerLevel = 0;
            }
            else
            {
                do
                {
                    // The upper bound is exclusive, so for tower level 2 this draws 1 to 9, and
                    // from level 5 up it draws 1 to 12. The draw repeats while that slot's
                    // instance is the current block.
                    UnlockableBlockNum = UnityEngine.Random.Range(1,Math.Min((int)GameData.Tower.CurrentLevel + 8, 13));
                } while (CurrentBlock == UnlockableBlocksInst[UnlockableBlockNum]);
            }


            // An unlockable block is always rebuilt fresh from its prefab instead of being reused;
            // this branch spawns no monsters or gold.
            if (UnlockableBlocksInst[UnlockableBlockNum] != null)
            {
                Destroy(UnlockableBlocksInst[UnlockableBlockNum].gameObject);
            }

            UnlockableBlocksInst[UnlockableBlockNum] = InstantiateSummerlandBlock(UnlockableBlocks[UnlockableBlockNum],
                                                                                    UnlockableBlocks[UnlockableBlockNum].transform.position);
            CurrentBlock = UnlockableBlocksInst[UnlockableBlockNum];

            IsUnlockableTime = false;

            // With no previous block, as right after a reset, the block attaches to the opening
            // block's exit.
            if (PreviousBlock != null)
            {
                CurrentBlock.transform.position = PreviousBlock.ExitPoint.transform.position;
            }
            else
            {
                CurrentBlock.transform.position = LevelBlocksList[0].ExitPoint.transform.position;
            }

            CurrentBlock.gameObject.SetActive(true);
            _currentCPTransform = CurrentBlock.CheckPoint.transform;
        }
        else if (IsBossTime)
        {
            // Summerland boss prefab by phase: up to 3 uses BossBlockPref, 4–5 the second, 6 the
            // third, 7 the fourth, 8 the fifth, and 9 or more the sixth. Each spawns at
            // BossBlockPref's position before being moved.
            if (GameController.Instance.Phase <= 3)
            {
                BossBlock = InstantiateSummerlandBlock(BossBlockPref, BossBlockPref.transform.position);
            }
            else if (GameController.Instance.Phase <= 5)
            {
                BossBlock = InstantiateSummerlandBlock(BossBlock2Pref, BossBlockPref.transform.position);
            }
            else if (GameController.Instance.Phase < 7)
            {
                BossBlock = InstantiateSummerlandBlock(BossBlock3Pref, BossBlockPref.transform.position);
            }
            else if (GameController.Instance.Phase < 8)
            {
                BossBlock = InstantiateSummerlandBlock(BossBlock4Pref, BossBlockPref.transform.position);
            }
            else if (GameController.Instance.Phase < 9)
            {
                BossBlock = InstantiateSummerlandBlock(BossBlock5Pref, BossBlockPref.transform.position);
            }
            else if (GameController.Instance.Phase >= 9)
            {
                BossBlock = InstantiateSummerlandBlock(BossBlock6Pref, BossBlockPref.transform.position);
            }

            CurrentBlock = BossBlock;

            if (PreviousBlock != null)
            {
                CurrentBlock.transform.position = PreviousBlock.ExitPoint.transform.position;
            }
            else
            {
                CurrentBlock.transform.position = LevelBlocksList[0].ExitPoint.transform.position;
            }

            // Monsters and gold are set before the boss block is activated.
            SpawnController.MonstersSet();
            SpawnController.GoldSet();

            CurrentBlock.gameObject.SetActive(true);
            _currentCPTransform = CurrentBlock.CheckPoint.transform;


            GameController.Instance.UpdatePhase();
            IsBossTime = false;
        }
        else
        {
            // First follower tied to the current phase that is not yet available, if any.
            var followerDataEntity = FollowersData.Instance.FirstOrDefault(d => d.Value.Phase == GameController.Instance.Phase &&
                                                                                              !GameData.Followers.GetIsFollowerAvailable(d.Key));

            // A rescue block comes only directly after a boss and only when that follower's save
            // distance is not -1; it spawns no monsters or gold.
            if (PreviousBlock != null && PreviousBlock == BossBlock && followerDataEntity != null &&
                followerDataEntity.Value.FollowerSaveDistance != -1)
            {
                _followerSaveBlock = InstantiateSummerlandBlock(followerDataEntity.Value.RescueBlock, PreviousBlock.ExitPoint.transform.position);
                CurrentBlock = _followerSaveBlock;

                CurrentBlock.gameObject.SetActive(true);
                _currentCPTransform = CurrentBlock.CheckPoint.transform;
            }
            else
            {
                // Draws from the current phase's index list until the index differs from the
                // previous one.
                while (CurBlock == PrevBlock)
                {
                    CurBlock = Phases[GameController.Instance.Phase][UnityEngine.Random.Range(0, Phases[GameController.Instance.Phase].Length)];
                }

                // Pool slots can start empty; the prefab at the same index fills them.
                if (!LevelBlocksList[CurBlock])
                {
                    LevelBlocksList[CurBlock] = InstantiateSummerlandBlock(LevelBlocksListPrefs[CurBlock], LevelBlocksListPrefs[CurBlock].transform.position);
                }
                CurrentBlock = LevelBlocksList[CurBlock];

                if (PreviousBlock != null)
                {
                    CurrentBlock.transform.position = PreviousBlock.ExitPoint.transform.position;
                }
                else
                {
                    CurrentBlock.transform.position = LevelBlocksList[0].ExitPoint.transform.position;
                }

                CurrentBlock.gameObject.SetActive(true);
                _currentCPTransform = CurrentBlock.CheckPoint.transform;

                SpawnController.MonstersSet();
                SpawnController.GoldSet();
            }
        }
    }


    /// <summary>
    /// Spawns one background object ahead of the rig in Volcano, Summerland or Tropics and
    /// registers it for teardown; Ghostland gets none.
    /// </summary>
    public void ThirdPlanObjSet()
    {
        if (CurrentWorldName == WorldName.Volcano)
        {
            MountainScript newVolcanoThirdPlanObj = Instantiate(_volcanoThirdPlan[UnityEngine.Random.Range(0, _volcanoThirdPlan.Length)],
                                                            CachedTransform.position + new Vector3(35f, -15f, -1.1f), Quaternion.identity);
            CurThirdPlanIslands.Add(newVolcanoThirdPlanObj);
        }
        else if (CurrentWorldName == WorldName.Summerland)
        {
            // The int Random.Range gives a y offset from -5 to 4, 21 units ahead of the rig.
            MountainScript newThirdPlanObj = InstantiateSummerlandThirdPlanBlock(ThirdPlanIslands[UnityEngine.Random.Range(0, ThirdPlanIslands.Length)],
                                                            CachedTransform.position + new Vector3(21, UnityEngine.Random.Range(-5, 5), 0f));
            CurThirdPlanIslands.Add(newThirdPlanObj);
        }
        else if (CurrentWorldName == WorldName.Tropics)
        {
            // Tropics objects are placed 35 units ahead of the sea rather than the rig, at the
            // cloud height used on arrival.
            MountainScript tropics_newThirdPlanObj = Instantiate(_tropicsThirdPlan[UnityEngine.Random.Range(0, _tropicsThirdPlan.Length)],
                                                _seaInst.transform.position + new Vector3(35f, _tropicCloudsHeight, 2f), Quaternion.identity);
            CurThirdPlanIslands.Add(tropics_newThirdPlanObj);
        }
    }
   
    /// <summary>
    /// Starts an intro: picks the block, shows it, and starts Update's 5-second glide toward its
    /// spot point.
    /// </summary>
    public void ShowIntroBlock(int introBlockNum)
    {
        _introBlockN = introBlockNum;

        // Setting game over suspends the normal follow so only the intro glide moves the rig.
        _isGameOver = true;

        // Follower intro: the first follower not yet available, or the Princess entry when every
        // follower is available. It returns early if neither is found.
        if (introBlockNum == 0)
        {
            var unavailableFollowerDataEntity = FollowersData.Instance.FirstOrDefault(d => !GameData.Followers.GetIsFollowerAvailable(d.Key));
            if (unavailableFollowerDataEntity == null)
            {
                unavailableFollowerDataEntity = FollowersData.Instance.FirstOrDefault(d => d.Key == FollowerType.Princess);
            }
            if (unavailableFollowerDataEntity == null)
            {
                Debug.LogError("Unable to get intro block!");
                return;
            }
            IntroBlock = InstantiateSummerlandBlock(unavailableFollowerDataEntity.Value.IntroBlock, unavailableFollowerDataEntity.Value.IntroBlock.transform.position);
        }
        else if (introBlockNum > 0)
        {
            // Spell intros are numbered from 1, so intro 2 uses SpellBlocks[1].
            IntroBlock = InstantiateSummerlandBlock(SpellBlocks[introBlockNum - 1], SpellBlocks[introBlockNum - 1].transform.position);
        }

        IntroBlock.gameObject.SetActive(true);

        _vertSpeed = 0f;

        IntroTimer = 5f;
        // The rig jumps to the spot point's height, and vertical speed was zeroed above, so the
        // glide is horizontal only.
        CachedTransform.position = new Vector3(CachedTransform.position.x, IntroBlock.SpotPoint.transform.position.y, CachedTransform.position.z);
    }

    /// <summary>
    /// Starts Update's glide back to the player; EndIntro runs when the rig is within 4 units.
    /// </summary>
    public void ReturnToBegin()
    {
        _introGoBack = true;
    }

    /// <summary>
    /// Closes the intro: shows the start menu, hides the unlock line, destroys the intro block, and
    /// resumes the normal follow.
    /// </summary>
    public void EndIntro()
    {
        GameController.Instance.IsIntroPlayed = true;
        if (_introBlockN == 0)
        {
            // When _introBlockN is zero, stores a time one day (86400 seconds) ahead as an
            // invariant-culture string, so it parses the same under any locale.
            Assets.Scripts.Services.PlayerPrefs.SetString("NextIntroTime",
                                  DateTime.Now.AddSeconds(86400).ToString(CultureInfo.InvariantCulture));
        }
        GameController.Instance.UIController.ShowStartMenu();
        GameController.Instance.UIController.UnlockLine.gameObject.SetActive(false);

        // Curtains are hidden here only when no game session has been played yet.
        if (GameSettings.GameSessionsAmount == 0)
        {
            GameController.Instance.UIController.HideCurtains();
        }

        Destroy(IntroBlock.gameObject);
        _isGameOver = false;

        _introBlockN = 0;
    }

    /// <summary>
    /// Hides whichever curtain is visible and removes the intro block, without touching the intro
    /// or game-over flags.
    /// </summary>
    public void FinishIntroAfterRestoringProgress()
    {
        if ((GameController.Instance.UIController.TopCurtain != null && GameController.Instance.UIController.TopCurtain.gameObject.activeSelf) ||
            (GameController.Instance.UIController.BotCurtain != null && GameController.Instance.UIController.BotCurtain.gameObject.activeSelf))
        {
            GameController.Instance.UIController.HideCurtains();
        }

        if (IntroBlock != null && IntroBlock.gameObject != null)
        {
            Destroy(IntroBlock.gameObject);
        }
    }
    
    /// <summary>
    /// Zooms in only while the UI is active. The distance and height settings are saved here so the
    /// zoom out can restore them.
    /// </summary>
    public void ZoomToHero()
    {
        if (!GameController.Instance.UIController.IsUiActive)
            return;
           
        _isRising = false;
        _zooming = true;
        _baseDistDelta = DistDelta;
        _baseHightDelta = _heightDelta;
        _baseCamSize = CameraScript.OrthographicSize;

        DistDelta = 0f;
        _heightDelta = 8f;

        // Target point: a fixed spot when the tower is empty, otherwise just below the tower
        // peak's connection (0.5 in portrait, 0.8 in landscape).
        if (GameController.Instance.HeroTower.Tower.Count == 0)
        {
            if (CameraScript.IsPortrait)
            {
                _targetZoomPoint = new Vector3(-1.35f, -3f, 2f);
            }
            else if (CameraScript.IsLandscape)
            {
                _targetZoomPoint = new Vector3(-1.35f, -3.7f, 2f);
            }
        }
        else
        {
            if (CameraScript.IsPortrait)
            {
                _targetZoomPoint = GameController.Instance.HeroTower.TowerPeak.Connection.transform.position + new Vector3(0f, -0.5f, 0f);
            }
            else if (CameraScript.IsLandscape)
            {
                _targetZoomPoint = GameController.Instance.HeroTower.TowerPeak.Connection.transform.position - new Vector3(0f, 0.8f, 0f);
            }
        }

        // Measured from the position Update stored last frame. Only x and y count toward the
        // length, but the direction keeps its z component.
        _direction = _targetZoomPoint - _curPos;
        _dirLength = Mathf.Sqrt(_direction.x * _direction.x + _direction.y * _direction.y);

        // Twice the distance, so motion from rest under this acceleration covers the distance in
        // the one-second zoom.
        _zoomAccelearation = 2f * _dirLength;

        _normal = (_direction / _dirLength);

        _zoomTime = 1f;

        // Camera size changes linearly over _zoomTime toward 5 in portrait or 4.2 otherwise.
        if (CameraScript.IsPortrait)
        {
            _cameSizeDelta = (5f - _baseCamSize) / _zoomTime;
        }
        else
        {
            _cameSizeDelta = (4.2f - _baseCamSize) / _zoomTime;
        }

        DistDelta = 0.6f;

        // The zoom itself runs in Update while _zooming is set.
        CameraScript.IsZoomed = true;
    }

    /// <summary>
    /// Reverses the last zoom and relies on _zoomAccelearation, _normal and _zoomTime that
    /// ZoomToHero set, so it must follow a ZoomToHero.
    /// </summary>
    public void ZoomOutHero()
    {
        DistDelta = _baseDistDelta;
        _zoomingOut = true;

        if (CameraScript.IsPortrait)
        {
            // Size returns to the orientation's default over _zoomTime, from wherever the zoom
            // left it.
            _cameSizeDelta = (CameraScript.PortrSize - CameraScript.OrthographicSize) / _zoomTime;
        }
        else
        {
            _cameSizeDelta = (CameraScript.LandsSize - CameraScript.OrthographicSize) / _zoomTime;
        }

        CameraScript.IsZoomed = false;

        Debug.Log("_zoomTime " + _zoomTime);
    }

    public void ResetCamera()
    {
        CameraScript.ResetCam();
    }


    /// <summary>
    /// Arms the one-second fall follow, which acts only while the game is over and the player is
    /// dead.
    /// </summary>
    public void FalligDef()
    {
        _isFalling = true;
    }

    /// <summary>
    /// Runs once per death: the guard skips repeat calls. It stops horizontal speed and suspends
    /// the normal follow.
    /// </summary>
    private void CharacterControllerOnDied(CharacterController characterController)
    {
        if (!_isGameOver)
        {
            _isGameOver = true;
            SpawnController.MonsterMockery();
            CurSpeed = 0f;
        }
    }

    /// <summary>
    /// Resumes the normal follow after a revive.
    /// </summary>
    private void CharacterControllerOnRevived(CharacterController characterController)
    {
        if (_isGameOver)
        {
            _isGameOver = false;
        }
    }

    /// <summary>
    /// Plain instantiation with no rotation; used for every Summerland block, the boss, rescue,
    /// unlockable and intro blocks.
    /// </summary>
    private LevelBlock InstantiateSummerlandBlock(LevelBlock original, Vector3 position)
    {
        return Instantiate(original, position, Quaternion.identity);
    }

    private MountainScript InstantiateSummerlandThirdPlanBlock(MountainScript original, Vector3 position)
    {
        return Instantiate(original, position, Quaternion.identity);
    }

    private PortalScript InstantiateSummerlandToVolcanoPortal(PortalScript original, Vector3 position)
    {
        return Instantiate(original, position, Quaternion.identity);
    }
}
