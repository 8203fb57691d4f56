/*
 * Spawns a prefab here each time the object is enabled, destroying the previous spawn first. Boss
 * spawns are deferred to Update until the player comes close.
 */
using UnityEngine;

public class UnlockableSpawn : MonoBehaviour
{
    public GameObject SpawnRef;
    public GameObject SpawnRef_2;
    [SerializeField]
    private GameObject[] _spawnPrefAlt;
    public GameObject SpawnObject;
    [SerializeField]
    private bool _isBossSpawn;
    [SerializeField]
    private bool _isChild = true;
    private Transform _transform;
    private bool _isSpawned;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	    if (_isBossSpawn && SpawnObject == null && !_isSpawned) {
	        // Spawns once this point is less than 10 units ahead of the player on x, which
	        // includes points already behind the player. _isSpawned keeps a destroyed boss from
	        // respawning before the next OnEnable.
	        if (_transform.position.x - GameController.PlayerCharacter.CachedTransform.position.x < 10) {
                SpawnObject = Instantiate(SpawnRef, transform.position, Quaternion.identity);
	            SpawnObject.transform.parent = transform;
	            _isSpawned = true;

	        }
	    }
	}

	void OnEnable()
	{
	    _transform = gameObject.GetComponent<Transform>();
        if (SpawnObject) {
	        Destroy(SpawnObject.gameObject);
	    }

	    _isSpawned = false;

        if(_isBossSpawn)
		    return;

	    // Random.Range(1, 4) returns 1, 2 or 3, so SpawnRef_2, when set, is chosen with a
	    // one-in-three chance.
	    if (SpawnRef_2 && Random.Range(1, 4) == 3) {
	        SpawnObject = Instantiate(SpawnRef_2, transform.position, Quaternion.identity);
        }
	    else if (SpawnRef) {
	        SpawnObject = Instantiate(SpawnRef, transform.position, Quaternion.identity);
	    }
	    else if(_spawnPrefAlt.Length > 0){
	        SpawnObject = Instantiate(_spawnPrefAlt[Random.Range(0, _spawnPrefAlt.Length)], transform.position, Quaternion.identity);
        }
        if(_isChild)
    {
        SpawnObject.transform.parent = transform;
    }
}
}
