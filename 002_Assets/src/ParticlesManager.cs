/*
 * Plays one-shot particle bursts for gameplay events, reached through the static Instance. Most
 * emitting methods follow the same steps: enable the chosen ParticleSystem's object if it is
 * inactive, move _particlesTransform to the event's x/y position, then Emit a burst. GameStart
 * turns the effect objects it lists off again, and each one is re-enabled by its first later
 * burst. Shot chooses the effect from the current player character's id.
 */
using UnityEngine;

public class ParticlesManager : MonoBehaviour {

	[SerializeField]
	private ParticleSystem _particles;
	[SerializeField]
	private Transform _particlesTransform;

	[SerializeField]
	private ParticleSystem _unicorParticles;
	[SerializeField]
	private ParticleSystem _dragonKillParticles;

	[SerializeField]
	private ParticleSystem _bloodCubesParticles;
	[SerializeField]
	private ParticleSystem _yellowCubesParticles;
	[SerializeField]
	private ParticleSystem _whiteCubesParticles;
	[SerializeField]
	private ParticleSystem _bombSmokeParticles;
	[SerializeField]
	private ParticleSystem _heartsParticles;
	[SerializeField]
	private ParticleSystem _princeParticles;
	[SerializeField]
	private ParticleSystem _batsParticles;
	[SerializeField]
	private ParticleSystem _steamParticles;
	[SerializeField]
	private ParticleSystem _explosionParticles;
	[SerializeField]
	private ParticleSystem _bombExplosionParticles;
    [SerializeField]
    private ParticleSystem _tntExplosionParticles;
    [SerializeField]
	private ParticleSystem _whiteBlocksParticles;
	[SerializeField]
	private ParticleSystem _whiteParticles;
	[SerializeField]
	private ParticleSystem _coinParticles;

    [SerializeField]
    private ParticleSystem _ghostCubeParticles;
    [SerializeField]
    private ParticleSystem _ghostBlueCubeParticles;
    /// <summary>
    /// Assigned only in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static ParticlesManager Instance;
	/// <summary>
	/// Used together with _v3y to keep only the x and y of a position, so (3, 4, 7) becomes (3, 4,
	/// 0).
	/// </summary>
	private Vector3 _v3x = new Vector3 (1, 0, 0);
	private Vector3 _v3y = new Vector3 (0, 1, 0);

	/// <summary>
	/// Deactivates the listed effect objects; _particles, _whiteParticles and
	/// _ghostBlueCubeParticles are not touched here.
	/// </summary>
	public void GameStart()
	{
		_unicorParticles.gameObject.SetActive (false);
		_dragonKillParticles.gameObject.SetActive (false);
		_bloodCubesParticles.gameObject.SetActive (false);
		_yellowCubesParticles.gameObject.SetActive (false);
		_whiteCubesParticles.gameObject.SetActive (false);
		_heartsParticles.gameObject.SetActive (false);
		_princeParticles.gameObject.SetActive (false);
		_batsParticles.gameObject.SetActive (false);
		_bombSmokeParticles.gameObject.SetActive (false);
		_steamParticles.gameObject.SetActive (false);
		_explosionParticles.gameObject.SetActive (false);
		_bombExplosionParticles.gameObject.SetActive (false);
        _tntExplosionParticles.gameObject.SetActive(false);
        _whiteBlocksParticles.gameObject.SetActive (false);
		_coinParticles.gameObject.SetActive (false);
        _ghostCubeParticles.gameObject.SetActive(false);
    }

	// Use this for initialization
	void Start () {
		Instance = this;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Places the burst at _pos flattened to z = 0, then picks one effect by comparing the player
	/// character's id against fixed strings in order; the first match wins.
	/// </summary>
	public void Shot(Vector3 _pos, int count)
	{
		_particlesTransform.position = _pos.x * _v3x + _pos.y * _v3y;
		// Two ids share the white cube effect, and two more share the dragon effect below.
		if (GameController.PlayerCharacter.Id == "chicken_armor" || GameController.PlayerCharacter.Id == "eagle_armor") 
		{
			if (!_whiteCubesParticles.gameObject.activeSelf) 
            {
                _whiteCubesParticles.gameObject.SetActive(true);
            }

			_whiteCubesParticles.Emit (count);
		} else if (GameController.PlayerCharacter.Id == "pac_armor") 
		{
			if (!_yellowCubesParticles.gameObject.activeSelf) 
            {
                _yellowCubesParticles.gameObject.SetActive(true);
            }
			_yellowCubesParticles.Emit (count);
		} else if (GameController.PlayerCharacter.Id == "unicorn_armor") 
		{
			if (!_unicorParticles.gameObject.activeSelf) {
				_unicorParticles.gameObject.SetActive (true);
			}
			_unicorParticles.Emit (count);
		} else if (GameController.PlayerCharacter.Id == "red_dragon_armor" || GameController.PlayerCharacter.Id == "sun_knight") 
		{
			if (!_dragonKillParticles.gameObject.activeSelf) {
				_dragonKillParticles.gameObject.SetActive (true);
			}
			// This branch emits a fixed 200 particles and ignores count.
			_dragonKillParticles.Emit (200);
		}
        else if (GameController.PlayerCharacter.Id == "romantik_armor") 
		{
			if (!_heartsParticles.gameObject.activeSelf) {
				_heartsParticles.gameObject.SetActive (true);
			}
			_heartsParticles.Emit (count);
		}
        else if (GameController.PlayerCharacter.Id == "prince_armor") 
		{
			if (!_princeParticles.gameObject.activeSelf) {
				_princeParticles.gameObject.SetActive (true);
			}
			_princeParticles.Emit (count);
		}
        else if (GameController.PlayerCharacter.Id == "bat_armor") 
		{
			if (!_batsParticles.gameObject.activeSelf) {
				_batsParticles.gameObject.SetActive (true);
			}
			// This branch emits a fixed 15 particles and ignores count.
			_batsParticles.Emit (15);
		} 
		else if (GameController.PlayerCharacter.Id == "iron_armor") 
		{
			if (!_steamParticles.gameObject.activeSelf) {
				_steamParticles.gameObject.SetActive (true);
			}
			_steamParticles.Emit (count);
		} 
		else 
		{
			// Any id not matched above uses _particles, which is emitted without the active check
			// used in the other branches.
			_particles.Emit (count);
		}
	}

	/// <summary>
	/// Takes no position, so the burst appears wherever _particlesTransform was last moved by
	/// another call.
	/// </summary>
	public void BloodCubes(int count)
	{
		if (!_bloodCubesParticles.gameObject.activeSelf) {
			_bloodCubesParticles.gameObject.SetActive (true);
		}
		_bloodCubesParticles.Emit (count);
	}

	/// <summary>
	/// Unlike Shot, this and the following methods enable the object before moving the transform;
	/// both happen before Emit, so the burst still uses the new position.
	/// </summary>
	public void BombSmoke(Vector3 _pos, int count)
	{
		if (!_bombSmokeParticles.gameObject.activeSelf) {
			_bombSmokeParticles.gameObject.SetActive (true);
		}

		_particlesTransform.position = _pos.x * _v3x + _pos.y * _v3y;
		_bombSmokeParticles.Emit (count);
	}

	public void ExplosionCubes (Vector3 _pos, int count)
	{
		if (!_explosionParticles.gameObject.activeSelf) {
			_explosionParticles.gameObject.SetActive (true);
		}

		_particlesTransform.position = _pos.x * _v3x + _pos.y * _v3y;
		_explosionParticles.Emit (count);
	}

	public void BombExplosion(Vector3 _pos, int count)
	{
		if (!_bombExplosionParticles.gameObject.activeSelf) {
			_bombExplosionParticles.gameObject.SetActive (true);
		}

		_particlesTransform.position = _pos.x * _v3x + _pos.y * _v3y;
		_bombExplosionParticles.Emit (count);
	}

	public void TntExplosion(Vector3 _pos, int count)
	{
		if (!_tntExplosionParticles.gameObject.activeSelf) {
			_tntExplosionParticles.gameObject.SetActive (true);
		}

		_particlesTransform.position = _pos.x * _v3x + _pos.y * _v3y;
		_tntExplosionParticles.Emit (count);
	}

	public void WhiteBlocks (Vector3 _pos, int count)
	{
		if (!_whiteBlocksParticles.gameObject.activeSelf) {
			_whiteBlocksParticles.gameObject.SetActive (true);
		}

		_particlesTransform.position = _pos.x * _v3x + _pos.y * _v3y;
		_whiteBlocksParticles.Emit (count);
	}

	public void WhiteParticles (Vector3 _pos, int count)
	{
		if (!_whiteParticles.gameObject.activeSelf) {
			_whiteParticles.gameObject.SetActive (true);
		}

		_particlesTransform.position = _pos.x * _v3x + _pos.y * _v3y;
		_whiteParticles.Emit (count);
	}

	public void CoinParticles(Vector3 _pos, int count)
	{
		if (!_coinParticles.gameObject.activeSelf) {
			_coinParticles.gameObject.SetActive (true);
		}

		_particlesTransform.position = _pos.x * _v3x + _pos.y * _v3y;
		_coinParticles.Emit (count);
	}

    public void GhostCubes(Vector3 _pos, int count)
    {
        if (!_ghostCubeParticles.gameObject.activeSelf)
        {
            _ghostCubeParticles.gameObject.SetActive(true);
        }

        _particlesTransform.position = _pos.x * _v3x + _pos.y * _v3y;
        _ghostCubeParticles.Emit(count);
    }

    public void GhostBlueCubes(Vector3 _pos, int count)
    {
        if (!_ghostBlueCubeParticles.gameObject.activeSelf)
        {
            _ghostBlueCubeParticles.gameObject.SetActive(true);
        }

        _particlesTransform.position = _pos.x * _v3x + _pos.y * _v3y;
        _ghostBlueCubeParticles.Emit(count);
    }
}
