/*
 * Keeps two track segments 50 units apart and leapfrogs them ahead of the camera. Update counts
 * the 10- and 50-unit steps that the camera's x plus CameraBufferDistance has passed. Each new
 * 50-unit step tells GameController and replaces the rear segment with a random prefab.
 */
using UnityEngine;

public class TrackManager : MonoBehaviour {

	public float CameraBufferDistance = 25f;
	public int CamPosIn50s, CamPosIn10s;
	public Transform [] TrackPrefabs;
	private Transform TrackOne, TrackTwo;
	private GameController GameController;

	void Start () {

		TrackOne = Instantiate (TrackPrefabs [Random.Range (0, TrackPrefabs.Length)], Vector3.zero, Quaternion.identity);
		TrackTwo = Instantiate (TrackPrefabs [Random.Range (0, TrackPrefabs.Length)], new Vector3 (50, 0, 0), Quaternion.identity);
		GameController = GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController> ();

	}
	
	void Update () {

		// Each counter moves at most one step per frame, so a large jump catches up over several
		// frames.
		if (Mathf.FloorToInt ((Camera.main.transform.position.x + CameraBufferDistance) * 0.1f) > CamPosIn10s) {

			CamPosIn10s++;

		}

		// With camera x 25, (25 + 25) × 0.02 floors to 1, which exceeds 0 and spawns.
		if (Mathf.FloorToInt ((Camera.main.transform.position.x + CameraBufferDistance) * 0.02f) > CamPosIn50s) {

			CamPosIn50s++;
			SpawnTrack ();

		}
			
	}

	void FixedUpdate(){


	}

	public void GameRestarted(){

		ResetTracks ();
		CamPosIn10s = 0;
		CamPosIn50s = 0;

	}

	public void ResetTracks(){

		TrackOne.position = Vector3.zero;
		TrackTwo.position = new Vector3 (50 ,0, 0);

	}

	private void SpawnTrack(){

		GameController.TrackSpawned ();

		// Even counts replace TrackTwo and odd counts TrackOne, always the rear one. Step 1 puts
		// TrackOne at 100, ahead of TrackTwo at 50.
		if (CamPosIn50s % 2 == 0) {

			Destroy (TrackTwo.gameObject);
			TrackTwo = Instantiate (TrackPrefabs [Random.Range (0, TrackPrefabs.Length)], new Vector3 (50 + CamPosIn50s * 50, 0, 0), Quaternion.identity);

		} else {

			Destroy (TrackOne.gameObject);
			TrackOne = Instantiate (TrackPrefabs [Random.Range (0, TrackPrefabs.Length)], new Vector3 (50 + CamPosIn50s * 50, 0, 0), Quaternion.identity);

		}

	}

}
