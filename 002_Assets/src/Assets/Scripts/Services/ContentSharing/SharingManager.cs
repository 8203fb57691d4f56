/*
 * Singleton that hands a rendered screenshot to the AndroidDevice share sheet through
 * ShareSheet.ShareImage.
 */
using AndroidDevice;
using Assets.Scripts.Extentions;
using UnityEngine;

namespace Assets.Scripts.Services.ContentSharing
{
    public class SharingManager : MonoSingleton<SharingManager>
    {
        public void ShareScreenshot(RenderTexture screenshot)
        {
            ShareSheet.ShareImage(screenshot);
        }
    }
}
