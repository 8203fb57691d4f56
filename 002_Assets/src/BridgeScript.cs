/*
 * Makes a bridge collapse one block at a time after the player first steps on it. Blocks are
 * released in array order, each after BlocFallStep seconds. Destroyed fires once the last block is
 * released, and Reset puts every block back as kinematic at its start position.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.Extentions;
using UnityEngine;

public class BridgeScript : MonoBehaviour
{
    public static event Action<BridgeScript> Destroyed;

    public bool IsFalling;
    public bool IsFallingEnd;
    private int _curBlockNum;
    public float BlocFallStep;
    private float _curBlocFallStep;


    public BridgeBlockScript[] Blocks;
    private Transform _transform;
    private float _startX;

    private void Start()
    {
        _curBlocFallStep = BlocFallStep;
        _transform = transform;
        _startX = _transform.position.x;
    }

    private void FixedUpdate()
    {
        // Nothing falls until the game has started, even if the player already triggered the
        // bridge.
        if (IsFalling && !IsFallingEnd && GameController.isGameStarted)
        {
            // Time.deltaTime inside FixedUpdate gives the fixed step.
            _curBlocFallStep -= Time.deltaTime;
            if (_curBlocFallStep <= 0f && !IsFallingEnd)
            {
                // A released block becomes non-kinematic and falls under physics.
                Blocks[_curBlockNum].GetComponent<Rigidbody2D>().isKinematic = false;
                // With 4 blocks and BlocFallStep 0.2, blocks drop at 0.2, 0.4, 0.6 and 0.8
                // seconds.
                if (_curBlockNum == Blocks.Length - 1)
                {
                    _curBlocFallStep = 0f;
                    IsFallingEnd = true;
                    _curBlockNum = 0;
                    Destroyed.SafeInvoke(this);
                }
                else
                {
                    _curBlockNum++;
                    _curBlocFallStep = BlocFallStep;
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D myTrigger)
    {
        if (IsFalling)
        {
            return;
        }

        if (myTrigger.gameObject.layer == (int)Layer.Player)
        {
            IsFalling = true;
        }
    }

    public void Reset()
    {
        // With the step set to zero, the first block drops on the first fixed step after the
        // bridge is triggered again.
        _curBlocFallStep = 0f;
        _curBlockNum = 0;
        IsFalling = false;
        IsFallingEnd = false;
        foreach (BridgeBlockScript bridgeBlockScript in Blocks)
        {
            bridgeBlockScript.GetComponent<Rigidbody2D>().velocity *= 0;
            bridgeBlockScript.GetComponent<Rigidbody2D>().angularVelocity *= 0;
            bridgeBlockScript.GetComponent<Rigidbody2D>().isKinematic = true;
            bridgeBlockScript.ReturnToStart();
        }
    }
}
