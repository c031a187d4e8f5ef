using System.Collections.Generic;
using UnityEngine;

public class PlayerCar : MonoBehaviour {

	public float LengthInWorldSize = 2.0f;
	//Speeds in units per second; the HUD shows them times 1.8 as km/h
	public float TopSpeed = 45f;
	public float Acceleration = 8f;
	public float BrakeDeceleration = 20f;
	public float Drag = 2f;
	public float SteerSpeed = 5f;
	private float Speed;
	private float CruiseSpeed;
	private bool IsRunning;
	private Vector3 StartPosition;
	private GameController GameController;
	private SharedObject SharedObject;
	private List <TrafficVehicle> CloseCallVehicles = new List <TrafficVehicle> ();

	void Awake () {

		StartPosition = transform.position;
		GameController = GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController> ();
		SharedObject = FindObjectOfType<SharedObject> ();

	}

	void Update () {

		if (!IsRunning) {

			return;

		}

		if (Input.GetKey (KeyCode.DownArrow) && SharedObject.GameData.IsCruiseActive) {

			GameController.SetCruiseOff ();

		}

		if (Input.GetKey (KeyCode.UpArrow)) {

			Speed += Acceleration * Time.deltaTime;

		} else if (Input.GetKey (KeyCode.DownArrow)) {

			Speed -= BrakeDeceleration * Time.deltaTime;

		} else if (SharedObject.GameData.IsCruiseActive) {

			Speed = CruiseSpeed;

		} else {

			Speed -= Drag * Time.deltaTime;

		}

		Speed = Mathf.Clamp (Speed, 0f, TopSpeed);

		//Left is towards the higher z of Tracks[0]; tilting the device right (positive x) steers right
		float Steer = -Input.acceleration.x;

		if (!SharedObject.GameData.IsTiltEnabled) {

			Steer = (Input.GetKey (KeyCode.LeftArrow) ? 1f : 0f) - (Input.GetKey (KeyCode.RightArrow) ? 1f : 0f);

		}

		Track [] Tracks = GameController.Tracks;
		transform.position = new Vector3 (
			transform.position.x + Speed * Time.deltaTime,
			transform.position.y,
			Mathf.Clamp (transform.position.z + Steer * SteerSpeed * Time.deltaTime, Tracks [Tracks.Length - 1].transform.position.z, Tracks [0].transform.position.z));
		CheckTraffic ();

	}

	private void CheckTraffic () {

		Track [] Tracks = GameController.Tracks;
		float HalfLength = LengthInWorldSize * 0.5f;

		for (int i = 0; i < Tracks.Length; i++) {

			if (GameController.IsWithInTheTrack (i)) {

				if (Tracks [i].IsThereAnyVehiclePresent (transform.position.x, HalfLength, HalfLength) != null) {

					Stop ();
					GameController.PlayerCollided ();
					return;

				}

				//A vehicle alongside in a lane beside is a close call, once for that vehicle
				for (int j = i - 1; j <= i + 1; j += 2) {

					if (j >= 0 && j < Tracks.Length) {

						TrafficVehicle Vehicle = Tracks [j].IsThereAnyVehiclePresent (transform.position.x, HalfLength, HalfLength);

						if (Vehicle != null && !CloseCallVehicles.Contains (Vehicle)) {

							CloseCallVehicles.Add (Vehicle);
							GameController.PlayerCloseCall ();

						}

					}

				}

			}

		}

	}

	public void Pause () {

		IsRunning = false;

	}

	public void Resume () {

		IsRunning = true;

	}

	public void Stop () {

		Speed = 0f;
		IsRunning = false;

	}

	public void ResetPlayer () {

		transform.position = StartPosition;
		CloseCallVehicles.Clear ();
		Stop ();

	}

	public void SetCruise () {

		CruiseSpeed = Speed;

	}

}
