/*
 * Holds one lane's traffic vehicles in the order AddVehicle receives them, and removes those the
 * camera has passed. A coroutine started in Start checks every 0.1 seconds. Pause, resume and
 * retire pass through to every vehicle, and queries give the count, the far end of the last-added
 * vehicle and the first vehicle overlapping an x range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Track : MonoBehaviour {

	public enum TrackPosition{

		TRACK_LEFT_MOST,
		TRACK_LEFT,
		TRACK_RIGHT,
		TRACK_RIGHT_MOST

	}

	public enum TrafficDirection{

		INCOMING,
		OUTGOING

	}

	public TrackPosition Position;
	public TrafficDirection Direction;
	private List <TrafficVehicle> Vehicles;
	private GameController GameController;

	void Awake () {

		GameController = GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController> ();

	}
	
	void Start () {

		// Vehicles is created here, so AddVehicle and the queries need Start to have run.
		Vehicles = new List <TrafficVehicle> ();
		StartCoroutine ("StartVehicleRecycling");

	}

	public void AddVehicle(TrafficVehicle Vehicle){

		Vehicles.Add (Vehicle);

	}

	private IEnumerator StartVehicleRecycling(){

		while (true) {

			RecycleVehicles ();
			yield return new WaitForSeconds (0.1f);

		}

	}

	private void RecycleVehicles(){

		TrafficVehicle ReturnVehicle = null;

		foreach (TrafficVehicle Vehicle in Vehicles) {

			// A vehicle qualifies when its far end lies below the camera's x plus
			// VehicleRecycleBuffer. Only the first match goes per tick, so three passed vehicles
			// take about 0.3 seconds to clear.
			if (Vehicle.transform.position.x + Vehicle.HalfLengthInMeters < Camera.main.transform.position.x + GameController.VehicleRecycleBuffer) {

				ReturnVehicle = Vehicle;
				break;

			}

		}

		if (ReturnVehicle != null) {

			Vehicles.Remove (ReturnVehicle);
			Destroy (ReturnVehicle.gameObject) ;
		}
		
	}

	public int GetTotalVehiclesOnTrack(){

		return Vehicles.Count;

	}

	public float GetLastVehicleXDistance(){

		if (Vehicles.Count > 0) {

			return Vehicles [Vehicles.Count - 1].transform.position.x + Vehicles [Vehicles.Count - 1].HalfLengthInMeters;

		}

		// An empty lane returns -1000 instead of a vehicle position.
		return -1000;

	}

	public void GamePaused(){

		foreach (TrafficVehicle Vehicle in Vehicles) {

			Vehicle.PauseVehicle ();

		}

	}

	public void GameResumed(){

		foreach (TrafficVehicle Vehicle in Vehicles) {

			Vehicle.ResumeVehicle ();

		}

	}

	public void RetireTrafficVehicles(){

		foreach (TrafficVehicle Vehicle in Vehicles) {
			Destroy (Vehicle.gameObject);
		}

		Vehicles.Clear ();

	}

	/// <summary>
	/// Returns the first vehicle whose span overlaps the range. For example, one at x 10 with half
	/// length 2 spans 8 to 12 and overlaps origin 5 with front range 4, which reaches 9.
	/// </summary>
	public TrafficVehicle IsThereAnyVehiclePresent(float FromOrigin, float RangeXFront, float RangeXBack){
		
		foreach (TrafficVehicle Vehicle in Vehicles) {
			
			if (Vehicle.transform.position.x + Vehicle.HalfLengthInMeters >= FromOrigin - RangeXBack) {
				
				if (Vehicle.transform.position.x - Vehicle.HalfLengthInMeters <= FromOrigin + RangeXFront) {

					return Vehicle;

				}

			} 

		}

		return null;

	}

}
