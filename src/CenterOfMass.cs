/*
 * Sets the parent rigidbody's center of mass to this object's position, and marks that point with
 * a magenta gizmo.
 */
using UnityEngine;

public class CenterOfMass : MonoBehaviour
{
	Rigidbody rb;

	void Start ()
	{
		rb = Utils.GetComponentInParents<Rigidbody>(transform);

		rb.centerOfMass = rb.transform.InverseTransformPoint(transform.position);
	}
	
	void Update ()
	{
	}
	
    void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawSphere(transform.position, 0.2f);
    }
}
