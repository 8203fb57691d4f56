/*
 * Holds one level segment's spawn and exit points, bridges and optional reward chest. Start
 * records the default position. It also spawns the big chest on the princess block while the
 * princess is unsaved, and subscribes to Revived so bridges reset on revive. ReturnToDefault and
 * OnEnable prepare the block for reuse. BlockSet reports the first player entry to
 * LevelController.
 */
using System.Collections.Generic;
using Assets.Scripts.Enviroment;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Followers;
using Assets.Scripts.Services;
using UnityEngine;


public class LevelBlock : MonoBehaviour {
    public MonsterSpawnPoint[] SpawnPointList;
    public GameObject ExitPoint;
    public GameObject ExitPoint2;
    private bool _isExitPointsSwitched;
    public GameObject SpotPoint;
    private bool _isTriggered;
    public BridgeScript Bridge;

    [SerializeField]
    private BridgeScript _bridge_2;

    [SerializeField]
    private BridgeScript _bridge_3;

    [SerializeField]
    private LavaBridgeScript _lavaBridge_1;

    private Vector3 _blockDefPos;
    public float GoldSpawPrbability = 0.15f;
    public GoldSpawnPoint[] GoldSpawnPointList;

    [SerializeField]
    private bool _isPrincessSavingBlock;

    [SerializeField]
    private GameObject _bigChestSpawnPoint;

    [SerializeField]
    private GiftChest _bigChestPref;
    private GiftChest _bigChest;

    [SerializeField]
    private LevelBlock _parentLevelBlock;

    public GameObject _startPoint;
    public GameObject CheckPoint;

    [SerializeField]
    private List<GameObject> _thirdPlanSpwanPoints;

    [SerializeField]
    private List<GameObject> _thirdPlanSpawnObjects;

    public GameObject RevivePoint;

    // Use this for initialization
    void Start() {
        _blockDefPos = transform.position;

        if (_isPrincessSavingBlock && !GameData.Followers.GetWasFollowerSaved(FollowerType.Princess))
        {
            _bigChest = Instantiate(_bigChestPref, _bigChestSpawnPoint.transform.position, Quaternion.identity);
            _bigChest.transform.parent = _bigChestSpawnPoint.transform;

        }

        gameObject.AddComponent<DayNightSpritesController>();

        // OnDestroy removes this handler from the static event, so a destroyed block is not called
        // on later revives.
        CharacterController.Revived += CharacterControllerOnRevived;
    }

    void OnDestroy()
    {

        CharacterController.Revived -= CharacterControllerOnRevived;
    }

    void CharacterControllerOnRevived(CharacterController characterController)
    {
        if (Bridge)
        {
            Bridge.Reset();
        }

        if (_bridge_2)
        {
            _bridge_2.Reset();
        }

        if (_bridge_3)
        {
            _bridge_3.Reset();
        }

        if (_lavaBridge_1)
        {
            _lavaBridge_1.Reset();
        }
    }


    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// _isTriggered is cleared before SwitchExitPoints is called, because that method refuses to
    /// swap back while the block is triggered and already switched.
    /// </summary>
    public void ReturnToDefault() {
        transform.position = _blockDefPos;
        _isTriggered = false;

        if (Bridge) {
            Bridge.Reset();
        }

        if (_bridge_2) {
            _bridge_2.Reset();
        }

        if (_bridge_3) {
            _bridge_3.Reset();
        }

        if (_lavaBridge_1) {
            _lavaBridge_1.Reset();
        }

        if(_isExitPointsSwitched)
		{
			SwitchExitPoints();
		}
    }

    /// <summary>
    /// Reports the block to LevelController only once. Later calls do nothing until ReturnToDefault
    /// clears the flag.
    /// </summary>
    public void BlockSet() {
        if (!_isTriggered) {
            LevelController.Instance.BlockSet();
            _isTriggered = true;
        }
    }

    public void SwitchExitPoints()
	{
		// Once a triggered block has swapped its exits, further swaps are ignored, so a second
		// trigger pass cannot swap them back.
		if(_isTriggered && _isExitPointsSwitched)
		{
			return;
		}
		
		if(!_isExitPointsSwitched)
		{
			_isExitPointsSwitched = true;
		}
		else
		{
			_isExitPointsSwitched = false;
		}
		
		GameObject temp = ExitPoint;
		ExitPoint = ExitPoint2;
		ExitPoint2 = temp;
	}

    void OnEnable() {
        // Only bridges that are currently falling are reset here. ReturnToDefault and the revive
        // handler reset every assigned bridge.
        if (Bridge && Bridge.IsFalling) {
            Bridge.Reset();
        }

        if (_bridge_2 && _bridge_2.IsFalling) {
            _bridge_2.Reset();
        }

        if (_bridge_3 && _bridge_3.IsFalling) {
            _bridge_3.Reset();
        }

        if (_lavaBridge_1 && _lavaBridge_1.IsFalling) {
            _lavaBridge_1.Reset();
        }

        if (_thirdPlanSpwanPoints.Count > 0) {
            foreach (var spawnPoint in _thirdPlanSpwanPoints) {
                // Each point gets one object picked at random. The int overload of Random.Range
                // excludes its upper bound, so every index drawn is valid.
                Instantiate(_thirdPlanSpawnObjects[Random.Range(0, _thirdPlanSpawnObjects.Count)],
                    spawnPoint.transform.position, Quaternion.identity);
            }
        }
    }

    public void OpenBigChest() {
        // _bigChest stays null unless Start spawned it, so on other blocks, or after the princess
        // was saved, this is a no-op.
        if (_bigChest == null) {
            return;
        }

        _bigChest.Open();
    }
}
