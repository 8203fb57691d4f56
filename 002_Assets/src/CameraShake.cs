/*
 * Shakes the camera by jittering its local position within a sphere of radius amount for duration
 * seconds, then restores the position recorded in Awake; a new Shake stops any running shake
 * first.
 */
using UnityEngine;
using System.Collections;

public class CameraShake : MonoBehaviour
{
	Vector3 _originalPos;
	public static CameraShake _instance; 
	void Awake(){
		_originalPos = transform.localPosition;
		_instance = this;
	}
	public static void Shake(float duration, float amount){

		_instance.StopAllCoroutines();
		_instance.StartCoroutine( _instance.cShake(duration,amount) );
	}
	
	public IEnumerator cShake(float duration, float amount)
	{
		float endTime = Time.time + duration;
		
		while (Time.time < endTime)
		{
			transform.localPosition = _originalPos + (Random.insideUnitSphere * amount);
			
			duration -= Time.deltaTime;
			
			yield return null;
		}
		
		transform.localPosition = _originalPos;
	}
}
