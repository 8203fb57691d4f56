/*
 * Cycles a follower's face between the default look and a random custom emotion every 1 to 3
 * seconds. When its owner dies, it stops the cycle and shows sadness; when a character revives, it
 * resumes. The handlers are static events, so they are unsubscribed in OnDestroy along with the
 * pending switch.
 */
using Assets.Scripts.Services;
using UnityEngine;
using System.Collections;

namespace Assets.Scripts.Player.Followers
{
	[RequireComponent(typeof(Follower))]
	public class FaceEmotions : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] _customEmotions;
		[SerializeField]
		private GameObject _sadness;
		[SerializeField]
		private GameObject _default;

		private Follower _follower;
		private IEnumerator _switchEmotionCoroutinePointer;


		void Awake()
		{
			_follower = GetComponent<Follower>();
			CharacterController.Died += CharacterControllerOnDied;
			CharacterController.Revived += CharacterControllerOnRevived;
			UpdateEmotion();
		}

		void OnDestroy()
		{
			CharacterController.Died -= CharacterControllerOnDied;
			CharacterController.Revived -= CharacterControllerOnRevived;
			CoroutinesHolder.Stop(ref _switchEmotionCoroutinePointer);
		}

		private void CharacterControllerOnRevived(CharacterController characterController)
		{
			_sadness.SetActive(false);
			UpdateEmotion();
		}

		private void CharacterControllerOnDied(CharacterController characterController)
		{
			if (characterController == _follower.Owner)
			{
				CoroutinesHolder.Stop(ref _switchEmotionCoroutinePointer);
				foreach (GameObject emotion in _customEmotions)
					emotion.gameObject.SetActive(false);
				// _default is left as it was, so after a revival UpdateEmotion decides the next
				// face from its state.
				_sadness.SetActive(true);
			}
		}

		private void UpdateEmotion()
		{
			if (_default.activeSelf)
			{
				if (_customEmotions.Length > 0)
				{
					_default.SetActive(false);
					// The integer Random.Range excludes its upper bound, so any index from 0 to
					// Length - 1 can be picked.
					_customEmotions[Random.Range(0, _customEmotions.Length)].SetActive(true);
				}
			}
			else
			{
				foreach (GameObject emotion in _customEmotions)
					emotion.SetActive(false);
				_default.SetActive(true);
			}

			// Reschedules itself, so the face keeps toggling until it is stopped by a death or
			// OnDestroy.
			CoroutinesHolder.AfterSeconds(ref _switchEmotionCoroutinePointer, Random.Range(1f, 3f), UpdateEmotion);
		}
	}
}
