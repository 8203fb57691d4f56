/*
 * A flying follower with two modes chosen in Update. During an attack it flies right at
 * _attackSpeed with no vertical motion until _attackTimer runs out. Otherwise it chases the
 * owner's position plus _offset, moving its horizontal and vertical speeds toward targets
 * proportional to the gap. Owner dashes count down a shot cooldown that starts attacks, and
 * touching a living monster on layer 21 or 9 attacks it in either mode.
 */
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Followers
{
	public class Falcon : Follower
	{
		[SerializeField]
		private float _maxSpeed;
		[SerializeField]
		private float _acceleration;
		private float _distDelta;
		private Vector3 _curPos; //тек позиция для ускорения расчета
		private Vector3 _target; //цель
		private float _curSpeed; //тек скорость
		private float _targetSpeed; //целевая скорость
		private float _curVertSpeed;
		private float _targetVertSpeed;
		[SerializeField]
		private float _hightDelta;
		[SerializeField]
		private float _followSpeed;//скорость следования
		[SerializeField]
		private float _vertSpeed;
		[SerializeField]
		private Vector3 _offset; //смещение цели от героя
		//attack
		[SerializeField]
		private int _shotCooldown;
		private int _curShotCooldown;
		[SerializeField]
		private float _attackTime;
		private float _attackTimer;
		[SerializeField]
		private float _attackSpeed;
		[SerializeField]
		private AudioClip _shotSound;


		protected override void Update()
		{
			if (IsStopped)
				return;
			_curPos = CachedTransform.position;
			if (Owner && Owner.CachedTransform)
			{
				if (_attackTimer > 0)
				{//атакуем
					_attackTimer -= Time.deltaTime;
					_curSpeed = _attackSpeed;
					_curVertSpeed = 0;
					float nextPosX = _curPos.x + _curSpeed * Time.deltaTime;
					float nextPosY = _curPos.y + _curVertSpeed * Time.deltaTime;
					CachedTransform.position = new Vector3(nextPosX, nextPosY, _curPos.z);
				}
				else
				{//следуем
					_target = Owner.CachedTransform.position+_offset; //определяем цель
					if (_target.x - _curPos.x > _distDelta)
					{//определяем целевую скорость
						// The target speed grows with distance. For example, with _followSpeed 2
						// and a gap of 3, the target is 6.
						_targetSpeed = _followSpeed * (_target.x - _curPos.x);
					}
					else
					if (_curPos.x - _target.x > _distDelta)
					{
						_targetSpeed = -_followSpeed * (_curPos.x - _target.x);
					}
					else
					{
						_targetSpeed = 0;
					}
					if (_curPos.y - _target.y > _hightDelta)
					{
						_targetVertSpeed = -_vertSpeed * (_curPos.y - _target.y);
					}
					else
					if ((_target.y+1.4f) - _curPos.y > _hightDelta)
					{
						_targetVertSpeed = _vertSpeed * (_target.y - _curPos.y);
					}
					else
					{
						_targetVertSpeed = 0;
					}
					// Speed changes by _acceleration * deltaTime per frame only while it is inside
					// plus or minus _maxSpeed. For example, acceleration 10 at deltaTime 0.02 adds
					// 0.2.
					if(_curSpeed < _targetSpeed && _curSpeed < _maxSpeed) //ускорение при движении в право
					{
						_curSpeed += _acceleration * Time.deltaTime;
					}
					else
					if (_curSpeed > _targetSpeed && _curSpeed>-_maxSpeed) //ускорение при движении в лево
					{
						_curSpeed -= _acceleration * Time.deltaTime;
					}
					if(_curVertSpeed<_targetVertSpeed && _curVertSpeed < _maxSpeed) //вертикальное ускорение
					{
						_curVertSpeed += _acceleration * Time.deltaTime;
					}
					else
					if(_curVertSpeed > _targetVertSpeed && _curVertSpeed>-_maxSpeed)
					{
						_curVertSpeed -= _acceleration * Time.deltaTime;
					}
					float nextPosX = _curPos.x + _curSpeed* Time.deltaTime;
					float nextPosY = _curPos.y + _curVertSpeed* Time.deltaTime;
					CachedTransform.position = new Vector3(nextPosX, nextPosY, _curPos.z);
				}
			}
		}

		public override void ResetPosition()
		{
			base.ResetPosition();
			Vector3 p = GameController.PlayerCharacter.transform.position;
			// Places the falcon 2 units left of and 0.5 units above the player, with z -0.0009.
			CachedTransform.position = new Vector3(p.x - 2, p.y + 0.5f, -0.0009f);
		}


		//attack
		protected override void CharacterControllerOnDashed(CharacterController characterController)
		{
			base.CharacterControllerOnDashed(characterController);
			if (characterController == Owner && Owner != null)
			{
				// _curShotCooldown starts at 0, so the first dash attacks. With _shotCooldown 2,
				// the next two dashes only count down, and the fourth dash attacks again.
				if (_curShotCooldown > 0)
				{
					_curShotCooldown -= 1;
				}
				else
				{
					//start state of attack
					_attackTimer = _attackTime;
					//play shot sound
					if (GameData.Settings.IsSoundsTurnedOff == false)
						_audioSource.PlayOneShot(_shotSound);
					_curShotCooldown = _shotCooldown;
				}
			}
		}

		private void OnTriggerEnter2D(Collider2D myTrigger)
		{
			// This runs regardless of _attackTimer, so contact damages monsters while following
			// too.
			if (myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == 9)
			{
				if (myTrigger.gameObject.GetComponent<Monster>())
				{
					Monster monster = myTrigger.gameObject.GetComponent<Monster>();
					if (monster == null || monster.IsDead)
						return;
					Attack(monster);
				}
			}
		}
	}
}
