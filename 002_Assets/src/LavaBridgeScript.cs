/*
 * Collapses a bridge block by block once the player enters its trigger. While the game runs,
 * FixedUpdate drops the next block each time BlocFallStep seconds pass. Reset restores the
 * countdown, the flags and every block.
 */
using Assets.Scripts;
using Assets.Scripts.Extentions;
using UnityEngine;

public class LavaBridgeScript : MonoBehaviour
{
	private Transform _transform;
	private float _startX;
	public bool IsFalling;
	public bool IsFallingEnd;

	private int _curBlockNum;

	public float BlocFallStep;
	private float _curBlocFallStep;

	public LavaBridgeBlockScript[] Blocks;

	// Use this for initialization
	void Start ()
	{
		_curBlocFallStep = BlocFallStep;
		_transform = transform;
		_startX = _transform.position.x;
	}
	
	void FixedUpdate ()
	{
		if (IsFalling && !IsFallingEnd && GameController.isGameStarted)
		{
			// Inside FixedUpdate, Time.deltaTime is the fixed step. With BlocFallStep 0.2 and five
			// blocks, the first block drops after 0.2 s and the last after 1.0 s.
			_curBlocFallStep -= Time.deltaTime;
			
			if (_curBlocFallStep <= 0 && !IsFallingEnd)
			{
				Blocks[_curBlockNum].DropDown();
				
				// After the last block, IsFallingEnd stops further ticks until Reset.
				if (_curBlockNum == Blocks.Length - 1)
				{
					_curBlocFallStep = 0;
					IsFallingEnd = true;
					_curBlockNum = 0;
				}
				else
				{
					_curBlockNum++;
					_curBlocFallStep = BlocFallStep;
				}
			}
		}
	}

	void OnTriggerEnter2D(Collider2D myTrigger) {
		if (myTrigger.gameObject.layer == (int)Layer.Player && !IsFalling)
		{
			IsFalling = true;
		}
	}

	public void Reset() {
        _curBlocFallStep = BlocFallStep;
        _curBlockNum = 0;

        IsFalling = false;
        IsFallingEnd = false;

		foreach (var block in Blocks)
		{
			block.ReturnToStart();
		}
	}
}
