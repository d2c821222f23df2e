/*
 * Base for input components; caches the vehicle's controls, setup and inventory in Awake for
 * subclasses.
 */
using UnityEngine;

public class DriverInput : MonoBehaviour
{
	protected VehicleControls controls;
	protected VehicleSetup vehicleSetup;
	protected Inventory inventory;
	
	void Awake ()
	{
		controls = GetComponent<VehicleControls>();
		vehicleSetup = GetComponent<VehicleSetup>();
		inventory = GetComponent<Inventory>();
	}
}
