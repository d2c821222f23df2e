/*
 * When a collision involves an object on the Vehicle layer, sends this object a speed Smirk and
 * sends the hit object a Slip message with 20000.
 */
using UnityEngine;

public class BoostPusher : MonoBehaviour
{
    public float power = 1.0f;

    void OnCollisionEnter (Collision col)
    {
        if (col.gameObject.layer == LayerMask.NameToLayer ("Vehicle")) {
            gameObject.SendMessage ("Smirk", SmirkType.speed, SendMessageOptions.DontRequireReceiver);

            col.gameObject.SendMessage ("Slip",
                20000,
                SendMessageOptions.DontRequireReceiver);
        }
    }
}
