/*
 * A thrown goo blob. Activate ignores collisions with the thrower and sets the blob's velocity to
 * 9 units per second downward, plus power along the caller's right and 30% of the caller's
 * velocity. The first collision spawns the goo puddle at a random yaw, passes the owner on to it
 * and destroys the blob.
 */
using UnityEngine;

public class GooProjectile: ItemController
{
    public GameObject gooPrefab;
    public float power = 2;

    public string throwSoundID = "goothrow";
    
    public override void Activate (GameObject caller)
    {
        Physics.IgnoreCollision (caller.collider, collider);
        rigidbody.velocity = 
            Vector3.up * -9 +
            caller.transform.right * power +
                caller.rigidbody.velocity * 0.3f;
        ManagedAudio.GetClip (throwSoundID).PlayOnce (transform.position);
    }

    public override bool AICondition (RacePosition caller)
    {
        var positions = caller.GetNearbyCars ();
        foreach (var p in positions)
        {
            var vec = caller.transform.position - p.transform.position;
            var d = vec.magnitude;
            
            // Vec points from the other car to the caller, so this holds for a car 5 to 25 units
            // away moving within 10 degrees of straight at the caller.
            if (d > 5 && d < 25 && Vector3.Angle (vec, p.rigidbody.velocity) < 10.0f)
            {
                return true;
            }
        }

        return false;
    }
    
    
    void OnCollisionEnter ()
    {
        GameObject o = (GameObject)Object.Instantiate (
            gooPrefab,
            transform.position,
            Quaternion.Euler (0, Random.Range (0, 360), 0)
        ); 
        
        o.GetComponent < Goo>().SetOwner(owner);
        Object.Destroy (gameObject);
    }
}
