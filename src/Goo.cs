/*
 * A goo puddle left by a thrown blob. SetOwner plays the landing sound, opens the projector to its
 * authored field of view (over 0.2 s for AI owners, at once otherwise) and starts Melt and
 * CheckSlip. Trigger enters and exits keep a list of RacePosition objects inside the puddle. Each
 * frame CheckSlip makes the mostly grounded ones slip and drops them from the list. Melt waits
 * timeOut seconds, removes the collider, stops particles, fades the projector to transparent and
 * destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Goo : MonoBehaviour
{

    private GameObject _owner;
    public GameObject owner {
        get {
            return _owner; 
        }
    }

    public float power = 100;
    public float timeOut = 25;
    public float fadeTime = 1;

    public string activateSoundID = "gooland";
    
    Timer timer;
    
    List<RacePosition> inners = new List<RacePosition> ();
    Projector projector;
    public Color skidColor = Color.green;
    float targetFov = 60.0f;
    
    void Awake ()
    {
        // For its first 0.1 s the puddle ignores its owner entering, so the thrower is not caught
        // as the puddle appears.
        timer = new Timer (0.1f);
        projector = gameObject.GetComponentInChildren < Projector>(); 
        // Keeps the authored field of view as the target and starts nearly closed, so the puddle
        // can grow open.
        targetFov = projector.fieldOfView;
        projector.fieldOfView = 1.0f;
    }

    IEnumerator FadeIn () {
        Timer t = new Timer (0.2f);
        while (t) {
            projector.fieldOfView = Mathf.Lerp (1.0f, targetFov, t.progress);
            yield return null;
        }
        projector.fieldOfView = targetFov;
    }

    public void SetOwner (GameObject go)
    {
        _owner = go;
        ManagedAudio.GetClip (activateSoundID).PlayOnce(transform.position);
        if (owner.GetComponent<VehicleSetup>().controlType == CarControlType.AI) {
            StartCoroutine ("FadeIn");
        } else {
            projector.fieldOfView = targetFov;
        }
        StartCoroutine ("Melt");
        StartCoroutine ("CheckSlip");
    }
    
    void OnTriggerEnter (Collider c)
    {
        if (c.gameObject == _owner && timer) {
            return;
        }
        
        RacePosition rp = c.gameObject.GetComponent < RacePosition>();
        
        if (rp != null) {
            inners.Add (rp);
        }
    }
    
    void OnTriggerExit (Collider c)
    {
        RacePosition rp = c.gameObject.GetComponent < RacePosition>();
        
        if (rp != null && inners.Contains (rp)) {
            inners.Remove (rp);
        }
    }
    
    IEnumerator CheckSlip ()
    {
        while (true) {
            for (int i = 0; i < inners.Count; i ++) {
                RacePosition rp = inners [i];
                
                if (rp.mostlyGrounded) {
                    VehicleControls vc = rp.GetComponent < VehicleControls>();
                    vc.StartCoroutine (vc.Slip (power));
                    // The skid colour goes with the OnGoo message to the slipping vehicle.
                    vc.gameObject.SendMessage ("OnGoo", skidColor);
                    
                    // The owner is only sent a goo Smirk when the puddle catches some other
                    // vehicle.
                    if (_owner != vc.gameObject) {
                        _owner.SendMessage ("Smirk", SmirkType.goo, SendMessageOptions.DontRequireReceiver);
                    }
                    
                    // Removing the entry makes each entry slip once. Stepping i back keeps the
                    // loop on the element that moved into this slot.
                    inners.RemoveAt (i);
                    i --;
                }
            }
            yield return null;
        }
    }
    
    IEnumerator Melt ()
    {
        yield return new WaitForSeconds (timeOut);
        
        // Removing the collider stops new trigger events during the fade.
        Object.Destroy (collider);
        Timer t = new Timer (fadeTime);
        
        ParticleEmitter pe = gameObject.GetComponentInChildren < ParticleEmitter>();
        // The material is copied so that changing its alpha does not affect the shared asset, and
        // the copy is destroyed at the end.
        projector.material = new Material (projector.material);
        
        if (pe != null) {
            pe.emit = false;
        }
        
        Color src = projector.material.color;
        Color dst = projector.material.color;
        dst.a = 0.0f;
        
        while (t) {
            projector.material.color = Color.Lerp (src, dst, t.progress);
            yield return null;
        }
        
        Object.Destroy (projector.material);
        Utils.SafeDestroy(gameObject);
    }
}
