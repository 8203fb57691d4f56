/*
 * A short-lived portal effect plays its Hide animation at 0.3 seconds and is destroyed at 2
 * seconds.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

public class MagicPortal : MonoBehaviour
{
    void Start()
    {
        CoroutinesHolder.Instance.AfterSeconds(0.3f, () => { GetComponent<Animator>().Play("Hide"); });
        Destroy(gameObject, 2f);
    }
}
