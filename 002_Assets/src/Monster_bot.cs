/*
 * Marks Monster as grounded when this trigger touches an object named exactly Wall.
 */
using UnityEngine;

public class Monster_bot : MonoBehaviour
{
    private string _objName;
    public Monster Monster;
    void Start()
    {

    }

    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D myTrigger)
    {
        _objName = myTrigger.gameObject.name;
        // Only once JumpTime exceeds 0.3 is the landing counted, so a wall touched right after a
        // jump is ignored.
        if (_objName == "Wall" && Monster.JumpTime > 0.3f)
        {
            Monster.isGrounded = true;
        }
    }
}
