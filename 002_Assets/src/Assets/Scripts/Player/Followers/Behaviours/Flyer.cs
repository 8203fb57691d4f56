/*
 * Each frame, moves the follower part of the way toward its owner's position plus an offset,
 * horizontally and vertically. Vertical movement happens only when the gap exceeds _verticalDelta.
 * Z is always set to the offset's z.
 */
using UnityEngine;

namespace Assets.Scripts.Player.Followers.Behaviours
{
	public class Flyer : MonoBehaviour
	{
		[SerializeField]
		private Follower _follower;
		[SerializeField]
		private Vector3 _offset;
		[SerializeField]
		private float _horizontalAsymptoticAverage;
		[SerializeField]
		private float _verticalAsymptoticAverage;
		[SerializeField]
		private float _verticalDelta;
		
		void Update()
		{
			if (_follower.Owner == null || _follower.Owner.CachedTransform == null)
				return;

			// For example, with follower x 10, offset x 2, owner x 0 and fraction 0.1: (10 - 2) *
			// 0.9 + 0 = 7.2, plus 2 gives 9.2.
			float x = (_follower.CachedTransform.position.x - _offset.x) * (1f - _horizontalAsymptoticAverage) +
			          _follower.Owner.CachedTransform.position.x * _horizontalAsymptoticAverage;

			float y = Mathf.Abs(_follower.Owner.CachedTransform.position.y - _offset.y - _follower.CachedTransform.position.y) > _verticalDelta
				? (_follower.CachedTransform.position.y - _offset.y) * (1f - _verticalAsymptoticAverage) +
				  _follower.Owner.CachedTransform.position.y * _verticalAsymptoticAverage
				: _follower.CachedTransform.position.y - _offset.y;
			
			Vector3 nextPos = new Vector3(x + _offset.x, y + _offset.y, _offset.z);

			_follower.CachedTransform.position = nextPos;
		}
	}
}
