/*
 * Runs delayed actions as coroutines on one singleton MonoBehaviour, so plain classes can wait for
 * seconds, frames or an animation. Each helper returns the started IEnumerator, which is the
 * handle later passed to Stop. The ref overloads stop the coroutine held in the caller's field
 * before storing the new one, so that field holds at most one pending action.
 * DownloadImageCoroutine is only built here; the caller has to start it.
 */
using System;
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;
using Assets.Scripts.Extentions;
using UnityEngine;

namespace Assets.Scripts.Services
{
    public class CoroutinesHolder : MonoSingleton<CoroutinesHolder>
    {
        #region Instance

        public IEnumerator AfterSeconds(float seconds, Action action)
        {
            // Scaled time: WaitForSeconds stretches or stalls with Time.timeScale.
            return Run(AfterSecondsCoroutine(seconds, action));
        }

        public IEnumerator AfterFrames(int frames, Action action)
        {
            return Run(AfterFramesCoroutine(frames, action));
        }

        public IEnumerator AfterNewAnimationComplete(Animator animator, Action action)
        {
            // A completion of 1 waits for the full length of the new state.
            return Run(AfterNewAnimationCompleteCoroutine(animator, 1f, action));
        }

        #endregion

        #region Static

        /// <summary>
        /// StopCoroutine needs the same IEnumerator that StartCoroutine received. A null pointer is
        /// ignored, and clearing it lets callers test whether an action is pending.
        /// </summary>
        public static void Stop(ref IEnumerator pointer)
        {
            if (pointer != null)
            {
                Instance.StopCoroutine(pointer);
                pointer = null;
            }
        }

        public static void AfterSeconds(ref IEnumerator pointer, float seconds, Action action)
        {
            Stop(ref pointer);
            pointer = Instance.AfterSeconds(seconds, action);
        }

        /// <summary>
        /// Uses unscaled time, so the action still fires while the game is paused with timeScale 0.
        /// </summary>
        public static void AfterRealSeconds(ref IEnumerator pointer, float seconds, Action action)
        {
            Stop(ref pointer);
            pointer = Instance.Run(AfterRealSecondsCoroutine(seconds, action));
        }

        public static IEnumerator NextFrame(Action action)
        {
            return Instance.AfterFrames(1, action);
        }

        public static void NextFrame(ref IEnumerator pointer, Action action)
        {
            Stop(ref pointer);
            pointer = NextFrame(action);
        }

        public static void AfterNewAnimationComplete(ref IEnumerator pointer, Animator animator, Action action)
        {
            Stop(ref pointer);
            pointer = Instance.AfterNewAnimationComplete(animator, action);
        }

        /// <summary>
        /// completion scales the wait: 0.5 on a 2-second state waits 1 second after the first
        /// frame.
        /// </summary>
        public static IEnumerator AfterNewAnimationComplete(Animator animator, float completion, Action action)
        {
            return Instance.Run(AfterNewAnimationCompleteCoroutine(animator, completion, action));
        }

        public static IEnumerator DownloadImageCoroutine(string url, Action<Sprite> callback)
        {
            Task<byte[]> download;
            // The client is disposed only after the download has finished or failed.
            using (var client = new HttpClient())
            {
                download = client.GetByteArrayAsync(url);
                // Polls once a frame instead of awaiting, so the callback runs inside the
                // coroutine on Unity's main thread.
                while (!download.IsCompleted)
                {
                    yield return null;
                }
            }

            // A faulted or cancelled download reports null to the callback.
            if (download.Status != TaskStatus.RanToCompletion)
            {
                callback.SafeInvoke(null);
                yield break;
            }

            // LoadImage replaces the 2x2 placeholder size with the image's own size, and returns
            // false when the bytes are not a PNG or JPG.
            var texture = new Texture2D(2, 2);
            if (!texture.LoadImage(download.Result))
            {
                callback.SafeInvoke(null);
                yield break;
            }

            // The sprite covers the whole texture, with its pivot at the center.
            callback.SafeInvoke(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
        }

        #endregion

        #region Coroutines

        private IEnumerator Run(IEnumerator coroutine)
        {
            // Returning the same object handed to StartCoroutine gives the caller a handle that
            // identifies this run.
            StartCoroutine(coroutine);
            return coroutine;
        }

        private static IEnumerator AfterSecondsCoroutine(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action.SafeInvoke();
        }

        private static IEnumerator AfterRealSecondsCoroutine(float seconds, Action action)
        {
            yield return new WaitForSecondsRealtime(seconds);
            action.SafeInvoke();
        }

        /// <summary>
        /// With 1 frame, the action runs on the next frame. With 0 or less, it runs at once inside
        /// StartCoroutine.
        /// </summary>
        private static IEnumerator AfterFramesCoroutine(int frames, Action action)
        {
            for (var i = 0; i < frames; i++)
            {
                yield return null;
            }

            action.SafeInvoke();
        }

        private static IEnumerator AfterNewAnimationCompleteCoroutine(Animator animator, float completion, Action action)
        {
            // the state played this frame becomes current on the next one
            yield return null;

            // A null animator skips the wait, so the action runs one frame later.
            if (animator != null)
            {
                // Reads only layer 0; the wait is that state's length multiplied by completion.
                yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length * completion);
            }

            action.SafeInvoke();
        }

        #endregion
    }
}
