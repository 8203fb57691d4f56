/*
 * On start, loads the "main_optim" scene asynchronously in Single mode, replacing the current
 * scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts
{
    public class GameLauncher : MonoBehaviour
    {
        void Start()
        {
            SceneManager.LoadSceneAsync("main_optim", LoadSceneMode.Single);
        }
    }
}
