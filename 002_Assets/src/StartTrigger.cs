/*
 * Starts the game when the player stays in this trigger while TowerJump is set, and ends the first
 * session's tutorial once the game has started.
 */
using Assets.Scripts;
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using UnityEngine;

public class StartTrigger : MonoBehaviour
{
    public GameController GameController;
    void Start()
    {

    }

    void Update()
    {

    }

    void OnTriggerStay2D(Collider2D myTrigger)
    {
        // This is checked on every stay, for any collider.
        if (GameSettings.GameSessionsAmount == 0 && GameController.IsTutorial && GameController.isGameStarted)
            GameController.StopTutorial();

        if (myTrigger.gameObject.layer == (int)Layer.Player)
        {
            if (GameController.TowerJump)
            {
                GameController.isGameStarted = true;
            }
        }
    }
}
