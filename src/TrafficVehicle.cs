/*
 * Moves the vehicle each frame by its Speed vector, scaled by frame time, through its Rigidbody,
 * unless it is marked standing still or paused by PauseVehicle until ResumeVehicle.
 */
using UnityEngine;

public class TrafficVehicle : MonoBehaviour {

	public Vector3 Speed;
	public float HalfLengthInMeters;
	public bool IsStandStillObject;
	public float WidthInWorldSize = 0.5f;
	public float LengthInWorldSize = 2.0f;
	private Rigidbody VehicleBody;
	private bool IsGameRunning;

	void Start () {

		VehicleBody = GetComponent <Rigidbody> ();
		IsGameRunning = true;

	}
	
	void Update () {

		if (IsGameRunning) {

			if (!IsStandStillObject) {

				VehicleBody.MovePosition (VehicleBody.position + Speed * Time.deltaTime);

			}

		}
		
	}

	public void PauseVehicle(){

		IsGameRunning = false;

	}

	public void ResumeVehicle(){

		IsGameRunning = true;

	}

}
