// Stand-in of the Unity player: the host's part that Unity plays. It loads the first scene, which holds only
// the GameLauncher, and drives frames; the engine log goes to the console.
using System;
using Assets.Scripts;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        /// <summary>Starts the game as the first scene would, then runs <paramref name="frames"/> frames of 1/60 s.</summary>
        public static GameObject Run(int frames)
        {
            var launcher = new GameObject("GameLauncher");
            launcher.AddComponent<GameLauncher>();
            for (int i = 0; i < frames; i++) EngineLoop.Step(1f / 60f);
            return launcher;
        }

        public static int Main(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : 60;
            Debug.Log($"Player: starting, {frames} frames");
            Run(frames);
            Debug.Log($"Player: active scene '{UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}' after {Time.frameCount} frames");
            PlayerPrefs.Save();
            return 0;
        }
    }
}
