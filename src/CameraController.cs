/*
 * Keeps the camera a fixed x distance from its target, leaving y and z alone. After GameOver it
 * stops following and coasts forward briefly; GameRestarted snaps it back and restarts the track.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {


	public Transform Target;
	private float XOffset;



	private bool HasGameOver;
	private int MoveIndex;
	private TrackManager TrackManager;

	// Use this for initialization
	void Start () {
		TrackManager = GameObject.FindGameObjectWithTag ("TrackController").GetComponent<TrackManager> ();
		// The gap is measured once here, and both following and reset keep it.
		XOffset = Target.position.x - transform.position.x;
		HasGameOver = false;
	}
	
	void LateUpdate () {
		if (HasGameOver) {
			if (MoveIndex > 0) {
				// The step shrinks every frame, from deltaTime times 50 down to deltaTime times 1,
				// and then movement stops.
				transform.position = new Vector3 (
					transform.position.x + Time.deltaTime * MoveIndex--,
					transform.position.y,
					transform.position.z);
			}
		}
		else {
			transform.position = new Vector3 (
				Target.position.x - XOffset,
				transform.position.y,
				transform.position.z);
		}
	}

	public void GameOver()
	{
		HasGameOver = true;
		MoveIndex = 50;
	}
	public void GameResumed()
	{
		// Following starts again on the next LateUpdate.
		HasGameOver = false;
	}

	public void ResetCamera()
	{

		transform.position = new Vector3 (
			Target.position.x - XOffset,
			transform.position.y,
			transform.position.z);

	}
	public void GameRestarted()
	{
		ResetCamera ();
		TrackManager.GameRestarted ();
	}


}
