/*
 * Destroys its object two seconds after Start. Until then, each frame it copies Prnt's position
 * while Prnt is set.
 */
using UnityEngine;
using Assets.Scripts.UI;

public class DialogScript : MonoBehaviour
{
	public Transform Prnt;
	Transform _transform;
	
	[SerializeField]
	private TextMeshLocalizator _textLocalizator;
	
	public TextMeshLocalizator TextLocalizator { get { return _textLocalizator; } }

	void Start()
	{
		Destroy(gameObject,2);
		_transform = transform;
	}

	void Update()
	{
		if (Prnt) 
			_transform.position = Prnt.position;
	}
}
