using Assets.Scripts.Services;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ArmorStars : MonoBehaviour {

	[SerializeField] private List<Image> Stars = new List<Image>();
	private Color _enableColor = new Color(1f,1f,1f);
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void ShowStars(int _stars) {
		for (int i = 0; i < _stars; i++) {
			_enableColor.a = 1f;
			Stars[i].color = _enableColor;
		}
	}
}
