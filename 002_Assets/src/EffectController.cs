/*
 * Spawns the hero's attached effects. Start instantiates each prefab that is assigned at an offset
 * from this object and gives the instance the Player reference. AdjustColor tints the instances
 * with the world's character color, so it must run after Start. OnDestroy removes a spawned
 * instance when this object goes away.
 */
using Assets.Scripts.Player.Characters;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Vector3 = UnityEngine.Vector3;

public class EffectController : MonoBehaviour
{

    public CharacterController Player;          // Link to player.

    public BlackCloudScript BlackCloud;         // Praefab - Черное облачко.
    public Crown Crown;							// Praefab - Черепушка.
	public BlessEffectScript Bless;				// Praefab - Ангел.
	public RomantikHeartScript Heart;			// Praefab - Наглое Сердечко.
	public TowerGuardScript TowerGuard;			// Praefab - СТоюсий и смотрящий.
	public PiggyCoinEffectScript PiggyCoin;		// Praefab - монетка-бублик.

	private BlackCloudScript _newBlackCloud;	// Instance - Черное облачко.
	private Crown _newCrowm;					// Instance - Черепушка.
	private BlessEffectScript _newBless;		// Instance - Ангел.
	private RomantikHeartScript _newHeart;		// Instance - Наглое Сердечко.
	private TowerGuardScript _newTowerGuard;	// Instance - СТоюсий и смотрящий.
	private PiggyCoinEffectScript _newPiggyCoin;// Instance - монетка-бублик.

    // Use this for initialization
    void Start()
	{
		if (BlackCloud)
		{
			// Instances are created without a parent; each offset is applied to this object's
			// position at Start only.
			_newBlackCloud = Instantiate(BlackCloud, transform.position + new Vector3(0,3, -1), Quaternion.identity);
			_newBlackCloud.Character = Player;
		}

		if (Crown)
		{
			_newCrowm = Instantiate(Crown, transform.position + new Vector3(0, 1, -0.001f), Quaternion.identity);
			_newCrowm.Character = Player;
		}

		if (Bless)
		{
			_newBless = Instantiate(Bless, transform.position, Quaternion.identity);
			_newBless.Player = Player;
		}

		if (Heart)
		{
			_newHeart = Instantiate(Heart, transform.position + new Vector3(-0.5f, 1.4f, 0), Quaternion.identity);
			_newHeart.Player = Player;
		}

		if (TowerGuard)
		{
			_newTowerGuard = Instantiate( TowerGuard, transform.position + new Vector3( 0, 1, 0.001f), Quaternion.identity );
			_newTowerGuard.Player = Player;
		}

		if (PiggyCoin)
		{
			_newPiggyCoin = Instantiate( PiggyCoin, transform.position + new Vector3(0, 1, 0.1f), Quaternion.identity);
			_newPiggyCoin.Character = Player;
		}
	}

    // Update is called once per frame
    void Update()
	{
	}

	void OnDestroy()
	{
		// The else-if chain stops at the first instance still alive, so at most one is destroyed
		// per call. The black cloud is not in this chain.
		if (_newCrowm)
		{
			
			Destroy(_newCrowm.gameObject );
			
		}
		else if (_newBless)
		{
			Destroy(_newBless.gameObject );
		}
		else if (_newHeart)
		{
			Destroy(_newHeart.gameObject );
		}
		else if (_newTowerGuard)
		{
			Destroy(_newTowerGuard.gameObject );
		}
		else if (_newPiggyCoin)
		{
			Destroy(_newPiggyCoin.gameObject );
		}
	}

	/// <summary>
	/// This method tests the prefab fields, not the instances. If it is called before Start, it
	/// dereferences a null instance. The Bless instance is not tinted.
	/// </summary>
	public void AdjustColor(WorldColorParameters colorParameters)
	{
		if (BlackCloud)
		{
			// Each instance root needs a SpriteRenderer, or GetComponent returns null here.
			_newBlackCloud.gameObject.GetComponent<SpriteRenderer>().color = colorParameters.CharacterColor;
		}

		if (Crown)
		{
			_newCrowm.gameObject.GetComponent<SpriteRenderer>().color = colorParameters.CharacterColor;
		}

		if (Heart)
		{
			_newHeart.gameObject.GetComponent<SpriteRenderer>().color = colorParameters.CharacterColor;
		}

		if (TowerGuard)
		{
			_newTowerGuard.gameObject.GetComponent<SpriteRenderer>().color = colorParameters.CharacterColor;
		}

		if (PiggyCoin)
		{
			_newPiggyCoin.gameObject.GetComponent<SpriteRenderer>().color = colorParameters.CharacterColor;
		}
	}
}
