/*
 * Holds a scroll view, its RectTransform and armor sprites; Start and Update are empty.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArmorScrollScript : MonoBehaviour
{
    public ScrollRect ScrlRect;
    public RectTransform ScrlRectTransform;
    public Sprite[] ArmorList;

    private void Start()
    {
    }

    private void Update()
    {

    }
}
