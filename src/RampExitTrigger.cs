/*
 * When a vehicle's body leaves this trigger, plays the jump sound and starts BoostCar. BoostCar
 * can multiply velocity at once, and again after the car has left the ground and landed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
	
public class RampExitTrigger : MonoBehaviour
{
    public bool boostWhenExit = false;
    public float exitBoostPower = 1.5f;
    public float landingBoostPower = 2.5f;
    public string jumpSoundID = "rampsqueek";
    public bool boostWhenLanding = true;

    IEnumerator BoostCar (Rigidbody b)
    {
        RacePosition p = b.GetComponent <RacePosition> ();

        if (boostWhenExit && !b.isKinematic) {
            b.velocity *= exitBoostPower;
        }
        
        if (boostWhenLanding) {
            // First waits for takeoff, then for landing. If the car never leaves the ground, the
            // landing boost never happens.
            while (p.mostlyGrounded) {
                yield return null;
            }
    
            while (!p.mostlyGrounded) {
                yield return null;
            }
    
            b.velocity *= landingBoostPower;
        }
    }

    void OnTriggerExit (Collider other) {
        VehicleSetup vs = Utils.GetComponentInParents <VehicleSetup> (other.transform);
        Rigidbody b = other.GetComponent <Rigidbody> ();

        if (vs != null && b != null) {
            if (jumpSoundID != string.Empty) {
                ManagedAudio.GetClip (jumpSoundID).PlayOnce (vs.gameObject);
            }

            StartCoroutine ("BoostCar", b);
        }
    }
}
