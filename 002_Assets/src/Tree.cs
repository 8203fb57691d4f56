/*
 * Empty marker component that identifies tree objects pooled by TreesController.
 */
using UnityEngine;

public class Tree : MonoBehaviour
{
}
