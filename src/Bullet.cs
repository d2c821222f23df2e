/*
 * Carries the calling vehicle along its active curve as a rocket ride. Activate starts Boost,
 * which plays the launch and wind sounds, blocks pickups, attaches the rocket model, makes the
 * rigidbody kinematic, turns off the wheels and adds a BoostPusher before it starts Fly. Fly
 * advances a curve parameter each frame and writes pos and fwd, and Boost reads them each frame
 * while the shared flying flag is true. When Fly ends, Boost restores physics and wheels, sends
 * the car forward at baseSpeed, fades the loop sound and destroys this item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
	
public class Bullet : ItemController
{

    public GameObject bulletModelPrefab;
    public float speed;
    public float baseSpeed;

    private bool flying;
    private Vector3 pos;
    private Vector3 fwd;
    private Vector3 offset;
    private AudioSource aus;

    public string activateSoundID = "rocketexplode";
    public float duration = 7.0f;
    public float height = 2.5f;
    public float minHeight = 1.0f;

    public override bool AICondition(RacePosition caller)
    {
        // The AI uses the rocket only while the car is grounded.
        return caller.grounded;
    }

    public override void Activate (GameObject caller)
    {
        StartCoroutine ("Boost", caller.GetComponent<Engine>());	
    }
    
    IEnumerator Fly (Engine caller)
    {	
        flying = true;
        RacePosition rp = caller.GetComponent<RacePosition>();
        Curve curve = rp.activeCurve;
        float time = curve.Reparameterize (rp.curveTime, 18);
        // Converts world speed into curve parameter per second: speed 50 on a curve of length 1000
        // gives 0.05, so one full pass of the parameter takes 20 seconds.
        float curveSpeed = speed / curve.length;
        float curveBaseSpeed = baseSpeed / curve.length;
        float lookAhead = 15.0f / curve.length;
        // The car's starting distance from the curve point, which Boost fades out over the first
        // second so the car slides onto the curve instead of jumping to it.
        offset = caller.transform.position - curve.Evaluate(time);
        
        Timer t = new Timer(duration);
        while (t) {
            yield return null;
            float rampedSpeed = curveSpeed;

            // In the first second speed ramps up from the base speed. In the last second it ramps
            // back down: with 0.25 s remaining it is a quarter of the way from base to full.
            if (t.time < 1.0f) {
                rampedSpeed = Mathf.Lerp (curveBaseSpeed, curveSpeed, t.time);
            }

            if (t.remaining < 1.0f) {
                rampedSpeed = Mathf.Lerp (curveBaseSpeed, curveSpeed, t.remaining);
            }
            
            // The modulo keeps the parameter in [0, 1), so passing the end continues from the
            // start of the curve.
            time = (time + rampedSpeed * Time.deltaTime) % 1.0f;
            float d = curve.Reparameterize (time, 18);
            pos = curve.Evaluate(d) + Vector3.up;
            // The tangent 15 units ahead gives the heading that Boost turns the car toward.
            fwd = curve.Derivative(d + lookAhead);
        }
        flying = false;
    }

    IEnumerator Boost (Engine caller)
    {
        ManagedAudio.GetClip ("rocketlaunch").PlayOnce (caller.gameObject);
        ManagedClip loop = ManagedAudio.GetClip ("rocketwind");
        AudioSource aus = loop.PlayLooping (caller.gameObject);
        aus.volume = 0.0f;

        loop.channel.FadeSingleSource (loop, aus, 1.0f, 1.0f);
        
        Inventory inv = caller.GetComponent<Inventory> ();
        
        inv.blockPickup = true;
        yield return null;
        GameObject instantiated = (GameObject)Object.Instantiate (bulletModelPrefab, caller.transform.position, Quaternion.identity);
        
        instantiated.transform.parent = caller.transform;
        instantiated.transform.localPosition = Vector3.zero;
        instantiated.transform.localRotation = Quaternion.Euler (0, 180, 0);
        
        // Kinematic mode keeps physics from fighting the positions written every frame below.
        caller.activated = false;
        caller.boost = true;
        caller.rigidbody.isKinematic = true;
        BoostPusher bp = caller.gameObject.AddComponent <BoostPusher> ();
        
        foreach (WheelControl wc in caller.allWheels) {
            wc.tractionActivated = false;
            wc.suspensionActivated = false;
        }

        // Fly sets flying to true before its first yield, so the loop below sees true on its first
        // check.
        StartCoroutine ("Fly", caller);
        Timer startUp = new Timer(1.0f);
        
        while (flying) {
            yield return null;

            // startUp.progress goes from 0 to 1 over one second, shrinking the starting offset to
            // zero.
            Vector3 p = pos + offset * (1.0f - startUp.progress);
            Vector3 pc = p;
            pc.y = caller.transform.position.y;
            RaycastHit hit;
            
            // Looks up to 30 units down for ground. A CarTrigger hit only records pt and leaves
            // the height as it is.
            if (Physics.Raycast(p, -Vector3.up, out hit, 30.0f, Utils.GetLayer("Surface") | Utils.GetLayer("Road") | Utils.GetLayer("Offroad") | Utils.GetLayer ("CarTrigger"))) {
                pt = hit.point;
                if (hit.collider.gameObject.layer != Utils.GetLayer("CarTrigger")) {
                    p.y = hit.point.y + height;
                    // Moves only 30% of the way toward the target height each frame: with the car
                    // at y 10, ground at 5 and height 2.5, the target is 7.5 and the new y is
                    // 9.25.
                    p = Vector3.Lerp(pc, p, 0.3f);

                    // Keeps the car at least minHeight above the hit point after the smoothing
                    // step.
                    if (p.y - pt.y < minHeight) {
                        p.y = pt.y + minHeight;
                    }
                }
            }

            caller.transform.position = p;
            // Each frame the rotation turns 10% of the remaining way toward the curve's heading.
            caller.transform.rotation = Quaternion.Lerp (caller.transform.rotation, Quaternion.LookRotation(fwd, Vector3.up), 0.1f);
        }
        
        caller.activated = true;
        caller.boost = false;
        caller.rigidbody.isKinematic = false;
        // The car leaves the ride at baseSpeed in the direction of the last tangent.
        caller.rigidbody.velocity = baseSpeed * fwd.normalized;
        
        foreach (WheelControl wc in caller.allWheels) {
            wc.tractionActivated = true;
            wc.suspensionActivated = true;
        }

        instantiated.GetComponent <RocketAppear> ().Vanish ();
        Object.Destroy (bp);
        inv.blockPickup = false;
        // Waits for the one-second fade to silence before releasing the looping source.
        yield return loop.channel.FadeSingleSource (loop, aus, 0.0f, 1.0f);
        loop.CleanUp (aus);

        Utils.SafeDestroy (gameObject);
    }

    /// <summary>
    /// The last raycast hit point, drawn as a gizmo sphere.
    /// </summary>
    Vector3 pt;
    void OnDrawGizmos () {
        Gizmos.DrawSphere (pt, 0.5f);
    }
}
