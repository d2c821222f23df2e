using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Missile : ItemController
{
    public LayerMask layerMask;
    private GameObject target;
    public GameObject poofPrefab;
    private Transform trans;

    private Transform targetT;
    private RacePosition targetRP;
    private Curve curve;
    private float curveTime;
    private float step;

    private bool homing = false;
    private bool exploded = false;
    private Vector3 homingDir;

    public float force = 100.0f;
    public float stabilizer = 2f;
    public float height = 1.5f;
    public float startSpeed = 10.0f;
    
    public float radius = 4;
    public float timeout = 5.0f;
    public float speed = 50;
    public float power = 10000f;
    public float seekerRange = 10f;
    public float minTargetDistance = 20f;
    public float minTargetDotAngle = 0.5f;
    public float rotationSpeed = 15f;

    public string ejectSoundID = "rocketeject";
    public string explodeSoundID = "rocketexplode";


	// Use this for initialization
	private IEnumerator Start ()
    {
        ManagedAudio.GetClip(ejectSoundID).PlayOnce(transform.position);

        // The timeout detonates the missile even if nothing was hit; Explode does nothing on a
        // missile that has already exploded.
        yield return new WaitForSeconds(timeout);

        Explode();
	}

    public override bool AICondition(RacePosition caller)
    {
        List<RacePosition> others = caller.GetOtherCars();
        foreach (RacePosition pos in others)
        {
            if(CheckAngle(caller, pos, minTargetDistance))
                return true;
        }

        return false;
    }

    private bool CheckAngle(RacePosition caller, RacePosition other, float minDist)
    {
        Vector3 d = Utils.FlattenY(other.transform.position - caller.transform.position);
        Vector3 forward = Utils.FlattenY(caller.transform.forward);
        float dist = d.magnitude;

        // 0.5 is the cosine of 60 degrees, so only cars within about 60 degrees of the flattened
        // forward direction count.
        return dist > minDist && Vector3.Dot(d/dist, forward) > minTargetDotAngle;
    }

    private RacePosition GetTarget(RacePosition pos)
    {
        List<RacePosition> others = pos.GetOtherCars();
        float min = float.PositiveInfinity;
        RacePosition t = null;

        foreach (RacePosition other in others)
        {
            // Half the AI distance is used here, so a target can be picked that AICondition would
            // refuse to fire at.
            if (CheckAngle(pos, other, minTargetDistance*0.5f))
            {
                float dist = Vector3.Distance(other.transform.position, pos.transform.position);
                if (dist < min)
                {
                    t = other;
                    min = dist;
                }
            }
        }

        return t;
    }

    private Curve FindCurve(RacePosition src, RacePosition tgt, out float t)
    {
        // The closest point is found from the missile's own position, not the caller's.
        Vector3 closest = src.activeCurve.ClosestPointOnCurve(trans.position, 40, out t);

        if (tgt == null)
            return src.activeCurve;

        Vector3 tgtPoint;
        float tgtT;
        tgtPoint = tgt.activeCurve.ClosestPointOnCurve(trans.position, 40, out tgtT);

        // The target's curve is used only when both curves give the same closest point, which
        // means they overlap at the missile's position. Otherwise the missile stays on the
        // shooter's curve.
        if (Utils.ApproximatelyEqual(closest, tgtPoint))
        {
            t = tgtT;
            return tgt.activeCurve;
        }

        return src.activeCurve;
    }

    public override void Activate(GameObject caller)
    {
        RacePosition pos = caller.GetComponent<RacePosition>();
        trans = transform;
        // Target may be null, and then the missile only follows the track and never homes.
        targetRP = GetTarget(pos);
        if (targetRP != null)
        {
            target = targetRP.gameObject;
            targetT = target.transform;
        }

        curve = FindCurve(pos, targetRP, out curveTime);

        {
            float sign = Mathf.Sign(Vector3.Dot(caller.transform.forward, curve.Derivative(curveTime)));
            // Mathf.Sign returns 1 for zero, so the zero check never fires; the sign makes the
            // missile run along the curve in the caller's facing direction. The step is a curve
            // fraction per second: speed 50 on a curve of length 500 gives 0.1.
            step = (sign == 0 ? 1 : sign) * speed / curve.length;
            curveTime += step * Time.deltaTime * 8f;   // Move there immediately on activation

            // Set forward
            rigidbody.velocity = (curve.Evaluate(curveTime) - trans.position).normalized * startSpeed;
            transform.forward = Vector3.Slerp(transform.forward, rigidbody.velocity, Time.deltaTime * rotationSpeed);
        }
        
        // Ignore the caller's collider since otherwise the rocket will explode the second after firing
        // In the case of an AI this would be because the AI fired the missile from behind them, thus
        // colliding with itself
        Collider[] colls = caller.GetComponentsInChildren<Collider>();
        GetComponent<BulletRaycaster>().Ignore(colls);
        foreach (Collider coll in colls)
            Physics.IgnoreCollision(coll, collider);
    }

    private void FixedUpdate()
    {
        // If it has its target but isn't homing yet, then set it to homing
        // This means that you can avoid lock-ons when launched behind the player
        if (!homing && target != null && Vector3.Distance(trans.position, targetT.position) < seekerRange)
        {
            // Homing removes drag and stabilization, so only the forward force steers toward the
            // target from here on.
            rigidbody.drag = 0;
            stabilizer = 0;
            homing = true;
        }

        Vector3 displacement;

        if (homing)
        {
            // The trigger distance is below the blast radius, so a proximity detonation always
            // puts the target inside the overlap sphere.
            if (Vector3.Distance(trans.position, targetT.position) < radius * 0.85f)
                Explode();

            displacement = targetT.position - trans.position;
        }
        else
        {
            // Probably not best code to guide the missile, but it works fine
            Vector3 pos = curve.Evaluate(curveTime);
            displacement = pos - trans.position;
            // Wrapping with % 1 keeps the parameter inside the curve's 0..1 range on a closed
            // track. A negative step produces a negative remainder, which is not wrapped back into
            // range.
            curveTime = (curveTime + step * Time.deltaTime) % 1;

            // Raycast from 2 units above the curve point in case it is below the ground
            RaycastHit hit;
            int mask = Utils.GetLayer("Surface") | Utils.GetLayer("Road") | Utils.GetLayer("Offroad");
            if(Physics.Raycast(pos + Vector3.up*2f, -Vector3.up, out hit, float.PositiveInfinity, mask))
                displacement = hit.point + Vector3.up * height - trans.position;
        }

        trans.forward = displacement.normalized;

        // Stop strafing
        Vector3 v = rigidbody.velocity;
        // This is the part of the velocity perpendicular to the desired direction, so adding it
        // scaled by stabilizer damps sideways drift.
        Vector3 stabilize = Vector3.Project(v, displacement) - v;
        rigidbody.AddForce(displacement.normalized * force + stabilize * stabilizer);
    }

    private void Explode()
    {
        // Destroy waits for the end of the frame, so a hit, the proximity check and the timeout may
        // all ask again before then.
        if (exploded)
            return;
        exploded = true;

        GameObject poof = (GameObject)Instantiate(poofPrefab, rigidbody.position, Quaternion.identity);
        ManagedAudio.GetClip(explodeSoundID).PlayOnce(poof);

        // Destroy is deferred until the end of the frame, so rigidbody.position can still be read
        // for the blast query below.
        Destroy(gameObject);

        Collider[] hit = Physics.OverlapSphere(rigidbody.position, radius, layerMask.value);
        bool playerHit = false;

        foreach(var h in hit)
        {
            GameObject o = h.gameObject;
            // Only objects carrying RacePosition count as racers for the shooter's reaction. Each
            // collider is handled separately, so a car with several colliders gets MissileHit
            // several times.
            if (o.GetComponent<RacePosition>() != null && o != owner)
                playerHit = true;

            if(o != owner)
                o.SendMessage("MissileHit", power, SendMessageOptions.DontRequireReceiver);
        }

        if (playerHit)
            owner.SendMessage("Smirk", SmirkType.missile, SendMessageOptions.DontRequireReceiver);
    }

    private void OnDrawGizmos()
    {
        if(target != null)
            Gizmos.DrawLine(transform.position, target.transform.position);
    }

    private void OnRaycasterHit(Collider c)
    {
        Explode();
    }

    private void OnCollisionEnter(Collision c)
    {
        Explode();
    }
}
