/*
 * Runs one driving session in a Unity scene: it reads settings from the shared game data, sets
 * lane directions by mode, plays a 3-2-1-GO countdown, spawns traffic as the camera advances,
 * keeps a per-second clock for the time-trial modes, and scores close calls and new track pieces.
 * The run ends on a collision, a trial timeout or reaching the trial's target distance. One
 * LeanTween completion callback, OnAnimationComplete, chains the UI steps, and AnimStatus decides
 * what each finished tween triggers. At game over the coins are tallied, the mode's best score is
 * stored and saved, and then an interstitial ad or the home and play buttons appear. GameStatus
 * gates spawning, scoring and what Escape does.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using GoogleMobileAds;
using GoogleMobileAds.Api;
public class GameController : MonoBehaviour
{
	/// <summary>
	/// Animation stage read by OnAnimationComplete; the value set when a tween finishes decides the
	/// next step, so it is always assigned just before starting the tween it belongs to.
	/// </summary>
	public enum AnimStates
	{
		NO_ANIM,
		START_3,
		START_2,
		START_1,
		START_GO,
		PAUSE,
		GAME_OVER,
		GAME_START_AGAIN,
		BACK_TO_HOME
	}
	/// <summary>
	/// Mode taken from shared data; the four TIME_TRIAL values turn on the clock, and each mode
	/// keeps its own stored best score in Score1 to Score7, in declaration order.
	/// </summary>
	public enum GameModes
	{
		ONE_WAY,
		TWO_WAY,
		TIME_TRIAL_1,
		TIME_TRIAL_2,
		TIME_TRIAL_3,
		TIME_TRIAL_4,
		POLICE_CHASE
	}
	/// <summary>
	/// Only PLAYING allows traffic spawning and scoring; under any other status, Escape goes back
	/// home instead of pausing.
	/// </summary>
	public enum GameStates
	{
		START,
		PAUSE,
		PLAYING,
		GAME_OVER
	}
	private GameModes GameMode;
	private GameStates GameStatus;
	private AnimStates AnimStatus;
	private CameraController CameraController;
	private HUDController HUDController;
	private TrackManager TrackManager;
	private SharedObject SharedObject;
	private PlayerCar PlayerCar;
	public Transform PedalControlsGroup;
	public Transform PedalNoControlsGroup;
	public Material[] PlayerMaterials;
	public Image PlayPauseImage;
	public Sprite PlayIcon;
	public Sprite PauseIcon;
	public Text StartText;
	public Text PauseText;
	public Text GameOverText;
	public Text CongratsText;
	/// <summary>
	/// Title animated at game over; StartGame points it at GameOverText, and a trial win swaps in
	/// CongratsText just before PlayerCollided uses it.
	/// </summary>
	private Text GameOverTitleText;
	public Text TotalCoinsText;
	public Text YourScoreText;
	public Text HighScoreText;
	public Text CoinsText;
	public Transform GameOverPad;
	public Transform HomeButton;
	public Transform PlayButton;
	private Vector3 BackButtonInitialPosition;
	private Vector3 PlayButtonInitialPosition;
	private int FinalPlayerScore;
	private int FinalCoinsCount;
	/// <summary>
	/// Distance ahead of the camera's x where new traffic is placed; the gap to a lane's last
	/// vehicle is also measured from this point.
	/// </summary>
	public float VehicleOriginBuffer = 50f;
	public float VehicleRecycleBuffer;
	public float TrafficVehicleSpeed = 10f;
	public Track[] Tracks;
	public TrafficVehicle[] TrafficVehicles;
	//Vehicle spawning distance
	public float VehicleSpwanMinDistance = 4f;
	public float VehicleSpwanMaxDistance = 8f;
	/// <summary>
	/// Count of 20-unit steps the camera, plus the track manager's buffer, has passed; each new
	/// step triggers one spawn attempt.
	/// </summary>
	private int TotalDistanceTraveled;
	//Trial mode time counter
	public Transform TimeCounterPanel;
	public Text TimeCounterText;
	private int TimeLeftInSecs;
	private int TargetDistance;
	private Boolean IsTimerCounterRunning;
	/// <summary>
	/// Seconds accumulated since the last clock tick; only the surplus over one second is carried
	/// forward.
	/// </summary>
	private float LastDeltaTime;
	//Horn
	public float RangeOfPlayerHorn = 50f;
	public TrafficVehicle Barricade;
	private AudioSource AudioPlayer;
	public Light DirectionLight;
	public Button CruiseButton;
	/// <summary>
	/// Set while MoveVehicleAside runs, so the horn moves at most one vehicle at a time.
	/// </summary>
	private Boolean IsVehicleMovingAside;
	private InterstitialAd AdView;
	private void Awake()
	{
		// Looked up in Awake so that SharedObject is ready before Start reads GameData from it.
		SharedObject = FindObjectOfType<SharedObject>();
	}
	private void Start()
	{
		AudioPlayer = GetComponent<AudioSource>();
		HUDController = GameObject.FindGameObjectWithTag("HUDController").GetComponent<HUDController>();
		TrackManager = GameObject.FindGameObjectWithTag("TrackController").GetComponent<TrackManager>();
		PlayerCar = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerCar>();
		CameraController = Camera.main.GetComponent<CameraController>();
		TotalCoinsText.text = SharedObject.GameData.TotalCash.ToString();
		// AutoModelIndex must be a valid index into PlayerMaterials.
		PlayerCar.GetComponent<Renderer>().material = PlayerMaterials[SharedObject.GameData.AutoModelIndex];
		SetPedalsGroupActive();
		BackButtonInitialPosition = HomeButton.localPosition;
		PlayButtonInitialPosition = PlayButton.localPosition;
		HomeButton.gameObject.SetActive(false);
		PlayButton.gameObject.SetActive(false);
		if (!SharedObject.GameData.IsMusicOn)
		{
			AudioPlayer.mute = true;
		}
		// The scene starts paused with the car halted; the countdown begun below ends in
		// StartGame, which switches the status to PLAYING.
		GameMode = SharedObject.GetGameModeIndex();
		GameStatus = GameStates.PAUSE;
		PlayerCar.Pause();
		HUDController.GamePaused();
		// Lane directions must be set before any vehicle spawns, because AddVehicle reads them to
		// choose heading and speed sign.
		InitiateTracks();
		InitiateStartAnimation();
		InitializeTrialTime();
		TotalDistanceTraveled = 0;
		CruiseButton.gameObject.SetActive(SharedObject.GameData.IsCruiseEnabled);
		SetCruiseButton();
		RequestInterstitials();
	}
	/// <summary>
	/// Loads one interstitial and hooks its close event, so each dismissal requests a fresh ad and
	/// brings in the end-of-run buttons.
	/// </summary>
	private void RequestInterstitials()
	{
		AdView = new InterstitialAd("AD_UNIT_ID_PLACEHOLDER");
		AdRequest Request = new AdRequest.Builder().Build();
		AdView.LoadAd(Request);
		AdView.OnAdClosed += HandleAdClosed;
	}
	public void HandleAdClosed(object Sender, EventArgs Args)
	{
		AdRequest Request = new AdRequest.Builder().Build();
		AdView.LoadAd(Request);
		BringHomePlayButtons();
	}
	private void Update()
	{
		if (GameStatus == GameStates.PLAYING)
		{
			// One step per 20 world units: with camera x plus buffer at 45, floor(45 × 0.05) = 2,
			// so a counter at 1 rises to 2 and one spawn is attempted. The counter moves by one
			// per frame at most, so a larger jump is caught up over several frames.
			if (Mathf.FloorToInt((Camera.main.transform.position.x + TrackManager.CameraBufferDistance) * 0.05f) > TotalDistanceTraveled)
			{
				TotalDistanceTraveled++;
				SpawnVehicle();
			}
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				PauseGame();
			}
		}
		else
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				BackButtonPressed();
			}
		}
	}
	private void FixedUpdate()
	{
		if (IsTimerCounterRunning == true)
		{
			// Inside FixedUpdate, Time.deltaTime returns the fixed step, so at 0.02 s about 50
			// steps make one tick; subtracting 1 instead of zeroing keeps the remainder.
			LastDeltaTime += Time.deltaTime;
			if (LastDeltaTime >= 1f)
			{
				UpdateTimeCounter();
				LastDeltaTime--;
			}
		}
	}
	private void InitiateTracks()
	{
		// Tracks needs at least four entries; every mode except TWO_WAY sends all four lanes
		// outgoing, while TWO_WAY makes lanes 2 and 3 oncoming.
		switch (GameMode)
		{
		case GameModes.ONE_WAY:
		case GameModes.TIME_TRIAL_1:
		case GameModes.TIME_TRIAL_2:
		case GameModes.TIME_TRIAL_3:
		case GameModes.TIME_TRIAL_4:
		case GameModes.POLICE_CHASE:
			Tracks[0].Direction = Track.TrafficDirection.OUTGOING;
			Tracks[1].Direction = Track.TrafficDirection.OUTGOING;
			Tracks[2].Direction = Track.TrafficDirection.OUTGOING;
			Tracks[3].Direction = Track.TrafficDirection.OUTGOING;
			break;
		case GameModes.TWO_WAY:
			Tracks[0].Direction = Track.TrafficDirection.OUTGOING;
			Tracks[1].Direction = Track.TrafficDirection.OUTGOING;
			Tracks[2].Direction = Track.TrafficDirection.INCOMING;
			Tracks[3].Direction = Track.TrafficDirection.INCOMING;
			break;
		}
	}
	private IEnumerator IncreaseBGMusicVolume()
	{
		// 500 frames at +0.001 each raise the music from 0 to 0.5 volume, so the fade's length
		// depends on frame rate.
		for (int i = 0; i < 500; i++)
		{
			AudioPlayer.volume += 0.001f;
			yield return null;
		}
	}
	private void InitiateStartAnimation()
	{
		// Volume is reset to zero before the fade coroutine starts, so every countdown fades in
		// from silence.
		AudioPlayer.volume = 0f;
		StartCoroutine("IncreaseBGMusicVolume");
		StartText.text = "3";
		// START_3 makes the tween's completion continue the chain through START_2, START_1 and
		// START_GO, half a second per label.
		AnimStatus = AnimStates.START_3;
		StartText.gameObject.SetActive(true);
		LeanTween.scale(StartText.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 0.5f).setOnComplete(OnAnimationComplete);
	}
	private void InitializeTrialTime()
	{
		// Only the four trial modes set time, target and the visible clock; other modes leave
		// these fields and the panel as they were.
		switch (GameMode)
		{
		case GameModes.TIME_TRIAL_1:
			TimeLeftInSecs = 120;
			TargetDistance = 200;
			TimeCounterPanel.gameObject.SetActive(true);
			TimeCounterText.text = "02:00";
			break;
		case GameModes.TIME_TRIAL_2:
			TimeLeftInSecs = 300;
			TargetDistance = 700;
			TimeCounterPanel.gameObject.SetActive(true);
			TimeCounterText.text = "05:00";
			break;
		case GameModes.TIME_TRIAL_3:
			TimeLeftInSecs = 600;
			TargetDistance = 1500;
			TimeCounterPanel.gameObject.SetActive(true);
			TimeCounterText.text = "10:00";
			break;
		case GameModes.TIME_TRIAL_4:
			TimeLeftInSecs = 900;
			TargetDistance = 2500;
			TimeCounterPanel.gameObject.SetActive(true);
			TimeCounterText.text = "15:00";
			break;
		}
	}
	private void UpdateTimeCounter()
	{
		// Decrements before checking, so the clock shows 00:00 for one second and the run ends on
		// the next tick, when the value reaches -1.
		TimeLeftInSecs--;
		if (TimeLeftInSecs < 0)
		{
			// A timeout ends the run under the regular game-over title that StartGame set.
			IsTimerCounterRunning = false;
			PlayerCar.ResetPlayer();
			PlayerCollided();
			return;
		}
		//Check if player has reached the target distance. If so, he wins.
		if (TrackManager.CamPosIn10s >= TargetDistance)
		{
			// The bonus grows with the trial (50, 100, 250 or 500 points) and is added before
			// PlayerCollided reads the score.
			switch (GameMode)
			{
			case GameModes.TIME_TRIAL_1:
				HUDController.AddScore(50);
				break;
			case GameModes.TIME_TRIAL_2:
				HUDController.AddScore(100);
				break;
			case GameModes.TIME_TRIAL_3:
				HUDController.AddScore(250);
				break;
			case GameModes.TIME_TRIAL_4:
				HUDController.AddScore(500);
				break;
			}
			// Must come before PlayerCollided, which animates whatever text GameOverTitleText
			// holds.
			GameOverTitleText = CongratsText;
			IsTimerCounterRunning = false;
			PlayerCar.Stop();
			PlayerCollided();
			return;
		}
		// 0.01667 stands in for 1/60: 119 s gives floor(1.98) = 1 minute and 119 % 60 = 59
		// seconds, shown as 01:59; 605 s gives 10 and 5, shown as 10:05.
		int Minutes = Mathf.FloorToInt(TimeLeftInSecs * 0.01667f);
		int Seconds = TimeLeftInSecs % 60;
		// Values under ten get a leading zero so that each part keeps two digits.
		if (Minutes >= 10)
		{
			if (Seconds >= 10)
			{
				TimeCounterText.text = Minutes + ":" + Seconds;
			}
			else
			{
				TimeCounterText.text = Minutes + ":0" + Seconds;
			}
		}
		else
		{
			if (Seconds >= 10)
			{
				TimeCounterText.text = "0" + Minutes + ":" + Seconds;
			}
			else
			{
				TimeCounterText.text = "0" + Minutes + ":0" + Seconds;
			}
		}
	}
	/// <summary>
	/// Calls UpdateTimeCounter once per second of scaled time while the status is PLAYING, looping
	/// until the coroutine is stopped or the object is destroyed.
	/// </summary>
	private IEnumerator TickCounterClock()
	{
		for (;;)
		{
			if (GameStatus == GameStates.PLAYING)
			{
				UpdateTimeCounter();
			}
			yield return new WaitForSeconds(1f);
		}
	}
	private void SetPedalsGroupActive()
	{
		// Tilt steering hides the pedal controls and shows the other group; without tilt it is the
		// reverse.
		if (SharedObject.GameData.IsTiltEnabled == true)
		{
			PedalControlsGroup.gameObject.SetActive(false);
			PedalNoControlsGroup.gameObject.SetActive(true);
			return;
		}
		PedalControlsGroup.gameObject.SetActive(true);
		PedalNoControlsGroup.gameObject.SetActive(false);
	}
	public void OnAnimationComplete()
	{
		// Serves as the single completion callback for every LeanTween started here. GAME_OVER
		// reveals the score pad, each countdown step shrinks the text back to half size and grows
		// it to 1.5 for the next label, GAME_START_AGAIN rebuilds the run, and BACK_TO_HOME loads
		// LaunchScene.
		switch (AnimStatus)
		{
		case AnimStates.NO_ANIM:
			break;
		case AnimStates.GAME_OVER:
			GameOverPad.gameObject.SetActive(true);
			break;
		case AnimStates.START_3:
			StartText.text = "2";
			StartText.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			AnimStatus = AnimStates.START_2;
			LeanTween.scale(StartText.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 0.5f).setOnComplete(OnAnimationComplete);
			break;
		case AnimStates.START_2:
			StartText.text = "1";
			StartText.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			AnimStatus = AnimStates.START_1;
			LeanTween.scale(StartText.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 0.5f).setOnComplete(OnAnimationComplete);
			break;
		case AnimStates.START_1:
			StartText.text = "GO";
			StartText.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			AnimStatus = AnimStates.START_GO;
			LeanTween.scale(StartText.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 0.5f).setOnComplete(OnAnimationComplete);
			break;
		// The GO step ends the countdown; clearing to NO_ANIM makes any later completion without
		// its own state do nothing.
		case AnimStates.START_GO:
			StartText.gameObject.SetActive(false);
			StartGame();
			AnimStatus = AnimStates.NO_ANIM;
			break;
		case AnimStates.PAUSE:
			AnimStatus = AnimStates.NO_ANIM;
			break;
		case AnimStates.GAME_START_AGAIN:
			GameRestarted();
			break;
		case AnimStates.BACK_TO_HOME:
			SceneManager.LoadScene("LaunchScene");
			break;
		}
	}
	private void SpawnVehicle()
	{
		// The float Range includes both ends, while the int Range(0, 4) excludes 4, so lanes 0 to
		// 3 are picked evenly.
		float Distance = UnityEngine.Random.Range(VehicleSpwanMinDistance, VehicleSpwanMaxDistance);
		AddVehicle(UnityEngine.Random.Range(0, 4), Distance);
	}
	private Boolean AddVehicle(int TrackIndex, float SpawnDistance)
	{
		// Spawns only when the gap from the spawn point to the lane's last vehicle exceeds
		// SpawnDistance: with the camera at 100, a buffer of 50, the last vehicle at 145 and a
		// distance of 6, 150 − 145 = 5, so nothing spawns and false is returned.
		if (Camera.main.transform.position.x + VehicleOriginBuffer - Tracks[TrackIndex].GetLastVehicleXDistance() > SpawnDistance)
		{
			int RandomIndex = UnityEngine.Random.Range(0, TrafficVehicles.Length);
			TrafficVehicle Vehicle;
			// In police chase, drawing prefab 0 turns into a coin flip between a stationary,
			// turned-round copy of that prefab and a barricade.
			if (GameMode == GameModes.POLICE_CHASE && RandomIndex == 0)
			{
				RandomIndex = UnityEngine.Random.Range(0, 2);
				if (RandomIndex == 1)
				{
					Vehicle = Instantiate(TrafficVehicles[0]);
					Vehicle.IsStandStillObject = true;
					// Every police-chase lane is outgoing, so this copy is turned another 180°
					// below and ends up facing the way the prefab does.
					Vehicle.transform.Rotate(new Vector3(0f, 180f, 0f));
				}
				else
				{
					Vehicle = Instantiate(Barricade);
				}
			}
			else
			{
				Vehicle = Instantiate(TrafficVehicles[RandomIndex]);
			}
			// x is the spawn point ahead of the camera, y keeps the prefab's height, and z snaps
			// to the lane's centre.
			Vehicle.transform.position = new Vector3(Camera.main.transform.position.x + VehicleOriginBuffer, Vehicle.transform.position.y, Tracks[TrackIndex].transform.position.z);
			// Outgoing traffic is turned round and moves toward negative x; incoming traffic moves
			// toward positive x at the same speed.
			if (Tracks[TrackIndex].Direction == Track.TrafficDirection.OUTGOING)
			{
				Vehicle.transform.Rotate(new Vector3(0f, 180f, 0f));
				Vehicle.Speed = new Vector3(-TrafficVehicleSpeed, 0f, 0f);
			}
			else
			{
				Vehicle.Speed = new Vector3(TrafficVehicleSpeed, 0f, 0f);
			}
			Tracks[TrackIndex].AddVehicle(Vehicle);
			return true;
		}
		return false;
	}
	private IEnumerator CountCoin()
	{
		// Coins are a tenth of the score, rounded down: a score of 57 gives 5 coins, counted up at
		// 0.2 s each, so the tally takes one second.
		int TotalCoins = Mathf.FloorToInt(FinalPlayerScore * 0.1f);
		for (int i = 0; i < TotalCoins; i++)
		{
			FinalCoinsCount++;
			CoinsText.text = FinalCoinsCount.ToString();
			yield return new WaitForSeconds(0.2f);
		}
		SharedObject.GameData.TotalCash += TotalCoins;
		// Each mode keeps its own best in Score1 to Score7, replaced only by a strictly higher
		// final score; cash and best are saved together after the count.
		switch (GameMode)
		{
		case GameModes.ONE_WAY:
			if (SharedObject.GameData.Score1 < FinalPlayerScore)
			{
				SharedObject.GameData.Score1 = FinalPlayerScore;
			}
			break;
		case GameModes.TWO_WAY:
			if (SharedObject.GameData.Score2 < FinalPlayerScore)
			{
				SharedObject.GameData.Score2 = FinalPlayerScore;
			}
			break;
		case GameModes.TIME_TRIAL_1:
			if (SharedObject.GameData.Score3 < FinalPlayerScore)
			{
				SharedObject.GameData.Score3 = FinalPlayerScore;
			}
			break;
		case GameModes.TIME_TRIAL_2:
			if (SharedObject.GameData.Score4 < FinalPlayerScore)
			{
				SharedObject.GameData.Score4 = FinalPlayerScore;
			}
			break;
		case GameModes.TIME_TRIAL_3:
			if (SharedObject.GameData.Score5 < FinalPlayerScore)
			{
				SharedObject.GameData.Score5 = FinalPlayerScore;
			}
			break;
		case GameModes.TIME_TRIAL_4:
			if (SharedObject.GameData.Score6 < FinalPlayerScore)
			{
				SharedObject.GameData.Score6 = FinalPlayerScore;
			}
			break;
		case GameModes.POLICE_CHASE:
			if (SharedObject.GameData.Score7 < FinalPlayerScore)
			{
				SharedObject.GameData.Score7 = FinalPlayerScore;
			}
			break;
		}
		SharedObject.SaveGameData();
		TotalCoinsText.text = SharedObject.GameData.TotalCash.ToString();
		// After a half-second pause the ad is shown if it has loaded, and its close handler then
		// brings the buttons in; otherwise they come in at once.
		yield return new WaitForSeconds(0.5f);
		if (AdView.IsLoaded())
		{
			AdView.Show();
		}
		else
		{
			BringHomePlayButtons();
		}
	}
	/// <summary>
	/// Activates both buttons, moves the home button 400 units left and the play button 400 units
	/// right of their resting x, and tweens them back over 0.25 s.
	/// </summary>
	public void BringHomePlayButtons()
	{
		HomeButton.gameObject.SetActive(true);
		PlayButton.gameObject.SetActive(true);
		LeanTween.moveLocalX(HomeButton.gameObject, BackButtonInitialPosition.x, 0.25f).setEase(LeanTweenType.easeOutCubic);
		HomeButton.transform.localPosition = new Vector3(BackButtonInitialPosition.x - 400, BackButtonInitialPosition.y, BackButtonInitialPosition.z);
		LeanTween.moveLocalX(PlayButton.gameObject, PlayButtonInitialPosition.x, 0.25f).setEase(LeanTweenType.easeOutCubic);
		PlayButton.transform.localPosition = new Vector3(PlayButtonInitialPosition.x + 400, PlayButtonInitialPosition.y, PlayButtonInitialPosition.z);
	}
	public void PlayPauseButtonClicked()
	{
		// The 3-2-1-GO countdown starts the game itself, so the button waits for it.
		if (AnimStatus == AnimStates.START_3 || AnimStatus == AnimStates.START_2 || AnimStatus == AnimStates.START_1 || AnimStatus == AnimStates.START_GO)
		{
			return;
		}
		// Outside the countdown the button toggles: PAUSE resumes through StartGame, and any other
		// status pauses.
		if (GameStatus == GameStates.PAUSE)
		{
			ResumeGame();
			return;
		}
		PauseGame();
	}
	/// <summary>
	/// Slides the home button out and lets OnAnimationComplete load LaunchScene when the 0.25 s
	/// tween finishes; Update also calls this on Escape whenever the status is not PLAYING,
	/// including while paused.
	/// </summary>
	public void BackButtonPressed()
	{
		AnimStatus = AnimStates.BACK_TO_HOME;
		LeanTween.moveLocalX(HomeButton.gameObject, BackButtonInitialPosition.x - 400f, 0.25f).setEase(LeanTweenType.easeOutCubic).setOnComplete(OnAnimationComplete);
	}
	public void StartNewGame()
	{
		CameraController.GameRestarted();
		HUDController.ResetGameScoreText();
		// Traffic on every lane is retired before the tracks, player and camera are reset, while
		// the play button slides out; that tween's completion under GAME_START_AGAIN then calls
		// GameRestarted.
		AnimStatus = AnimStates.GAME_START_AGAIN;
		LeanTween.moveLocalX(PlayButton.gameObject, PlayButtonInitialPosition.x + 400f, 0.25f).setEase(LeanTweenType.easeOutCubic).setOnComplete(OnAnimationComplete);
		for (int i = 0; i < Tracks.Length; i++)
		{
			Tracks[i].RetireTrafficVehicles();
		}
		TrackManager.ResetTracks();
		PlayerCar.ResetPlayer();
		CameraController.ResetCamera();
	}
	/// <summary>
	/// Runs after the restart tween: it reloads trial time, zeroes the result counters, sets the
	/// status to START and replays the countdown, which ends in StartGame.
	/// </summary>
	public void GameRestarted()
	{
		InitializeTrialTime();
		FinalPlayerScore = 0;
		FinalCoinsCount = 0;
		SetPedalsGroupActive();
		GameStatus = GameStates.START;
		PlayPauseImage.gameObject.SetActive(true);
		InitiateStartAnimation();
		// GameOverTitleText still holds the previous run's title here; StartGame resets it to
		// GameOverText after the countdown.
		GameOverTitleText.gameObject.SetActive(false);
		GameOverPad.gameObject.SetActive(false);
		HomeButton.gameObject.SetActive(false);
		PlayButton.gameObject.SetActive(false);
	}
	/// <summary>
	/// Ends the run for a crash, a trial timeout or a trial win alike.
	/// </summary>
	public void PlayerCollided()
	{
		GameStatus = GameStates.GAME_OVER;
		IsTimerCounterRunning = false;
		// The score is frozen here; CountCoin and the saved best use this copy.
		FinalPlayerScore = HUDController.PlayerScore;
		SharedObject.GameData.IsCruiseActive = false;
		SetCruiseButton();
		// Score and progress go to the platform's social service only when the shared object
		// reports a signed-in user; progress is a tenth of the score.
		if (SharedObject.HasUserAuthenticatedByGPGS)
		{
			Social.ReportScore(HUDController.PlayerScore, "LEADERBOARD_ID_PLACEHOLDER", null);
			Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_1", HUDController.PlayerScore * 0.1f, null);
			Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_2", HUDController.PlayerScore * 0.1f, null);
			Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_3", HUDController.PlayerScore * 0.1f, null);
			Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_4", HUDController.PlayerScore * 0.1f, null);
			Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_5", HUDController.PlayerScore * 0.1f, null);
		}
		YourScoreText.text = FinalPlayerScore.ToString();
		// Shows the stored best before CountCoin can raise it, so a new record appears only in
		// YourScoreText.
		switch (GameMode)
		{
		case GameModes.ONE_WAY:
			HighScoreText.text = SharedObject.GameData.Score1.ToString();
			break;
		case GameModes.TWO_WAY:
			HighScoreText.text = SharedObject.GameData.Score2.ToString();
			break;
		case GameModes.TIME_TRIAL_1:
			HighScoreText.text = SharedObject.GameData.Score3.ToString();
			break;
		case GameModes.TIME_TRIAL_2:
			HighScoreText.text = SharedObject.GameData.Score4.ToString();
			break;
		case GameModes.TIME_TRIAL_3:
			HighScoreText.text = SharedObject.GameData.Score5.ToString();
			break;
		case GameModes.TIME_TRIAL_4:
			HighScoreText.text = SharedObject.GameData.Score6.ToString();
			break;
		case GameModes.POLICE_CHASE:
			HighScoreText.text = SharedObject.GameData.Score7.ToString();
			break;
		}
		CoinsText.text = "0";
		TotalDistanceTraveled = 0;
		PlayPauseImage.gameObject.SetActive(false);
		PedalControlsGroup.gameObject.SetActive(false);
		PedalNoControlsGroup.gameObject.SetActive(false);
		GameOverTitleText.gameObject.SetActive(true);
		GameOverTitleText.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		// GAME_OVER makes the title tween's completion show GameOverPad.
		AnimStatus = AnimStates.GAME_OVER;
		LeanTween.scale(GameOverTitleText.gameObject, new Vector3(1f, 1f, 1f), 0.5f).setOnComplete(OnAnimationComplete);
		HUDController.GameOver();
		CameraController.GameOver();
		StartCoroutine("CountCoin");
	}
	private void PauseGame()
	{
		// The status changes first, so from this frame on Update stops spawning and score calls
		// are ignored.
		GameStatus = GameStates.PAUSE;
		PlayerCar.Pause();
		HUDController.GamePaused();
		PlayPauseImage.sprite = PlayIcon;
		PauseText.gameObject.SetActive(true);
		PauseText.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		AnimStatus = AnimStates.PAUSE;
		LeanTween.scale(PauseText.gameObject, new Vector3(2f, 2f, 2f), 0.5f).setOnComplete(OnAnimationComplete);
		for (int i = 0; i < Tracks.Length; i++)
		{
			Tracks[i].GamePaused();
		}
		// Only trial modes stop the clock here; StartGame restarts it for the same modes.
		if (GameMode == GameModes.TIME_TRIAL_1 || GameMode == GameModes.TIME_TRIAL_2 || GameMode == GameModes.TIME_TRIAL_3 || GameMode == GameModes.TIME_TRIAL_4)
		{
			IsTimerCounterRunning = false;
		}
	}
	private void ResumeGame()
	{
		StartGame();
	}
	private void StartGame()
	{
		PauseText.gameObject.SetActive(false);
		GameStatus = GameStates.PLAYING;
		// Every start or resume resets the title to the regular game-over text; a trial win
		// overrides it later.
		GameOverTitleText = GameOverText;
		PlayerCar.Resume();
		HUDController.GameResumed();
		CameraController.GameResumed();
		PlayPauseImage.sprite = PauseIcon;
		for (int i = 0; i < Tracks.Length; i++)
		{
			Tracks[i].GameResumed();
		}
		if (GameMode == GameModes.TIME_TRIAL_1 || GameMode == GameModes.TIME_TRIAL_2 || GameMode == GameModes.TIME_TRIAL_3 || GameMode == GameModes.TIME_TRIAL_4)
		{
			IsTimerCounterRunning = true;
		}
	}
	public void TrackSpawned()
	{
		// Each new track piece is worth 5 points, and only while playing.
		if (GameStatus == GameStates.PLAYING)
		{
			HUDController.AddScore(5);
		}
	}
	public void PlayerCloseCall()
	{
		if (GameStatus == GameStates.PLAYING)
		{
			// Higher speed pays more: 10 under 30 km/h, 20 under 50, 30 under 70 and 40 above, so
			// a close call at 45 km/h adds 20.
			if (HUDController.SpeedInKMPH < 30)
			{
				HUDController.AddScore(10);
				return;
			}
			if (HUDController.SpeedInKMPH < 50)
			{
				HUDController.AddScore(20);
				return;
			}
			if (HUDController.SpeedInKMPH < 70)
			{
				HUDController.AddScore(30);
				return;
			}
			HUDController.AddScore(40);
		}
	}
	private void OnApplicationPause(bool PauseState)
	{
		// Only going to the background during play pauses the game; returning does not resume it,
		// so the player must press play.
		if (GameStatus == GameStates.PLAYING)
		{
			if(PauseState)
			{
				PauseGame();
			}
		}
	}
	//Cruise
	public void CruiseButtonPressed()
	{
		// The flag is flipped and the button redrawn before PlayerCar.SetCruise is called.
		SharedObject.GameData.IsCruiseActive = !SharedObject.GameData.IsCruiseActive;
		SetCruiseButton();
		PlayerCar.SetCruise();
	}
	public void SetCruiseOff()
	{
		SharedObject.GameData.IsCruiseActive = false;
		SetCruiseButton();
	}
	private void SetCruiseButton()
	{
		// Active cruise shows the button fully opaque, inactive cruise at 40% alpha.
		if (SharedObject.GameData.IsCruiseActive == true)
		{
			CruiseButton.image.color = new Color(1, 1, 1, 1f);
		}
		else
		{
			CruiseButton.image.color = new Color(1, 1, 1, 0.4f);
		}
	}
	//Horn
	public void HornPressed()
	{
		// Ignored while another vehicle is still moving aside. Lane 0 pushes traffic to lane 1 and
		// lane 3 to lane 2; on lanes 1 and 2, TWO_WAY keeps it within the same direction pair (1
		// to 0, 2 to 3), while one-way modes pick either neighbour by coin flip.
		if (IsVehicleMovingAside == false)
		{
			//If the player is currently on Track 1
			if (IsWithInTheTrack(0))
			{
				AskTheTrackToMoveTheVehicleAside(Tracks[0].IsThereAnyVehiclePresent(PlayerCar.transform.position.x, RangeOfPlayerHorn, 0f), 1, true);
			}
			//If the player is currently on Track 2
			else if (IsWithInTheTrack(1))
			{
				if (GameMode == GameModes.TWO_WAY)
				{
					AskTheTrackToMoveTheVehicleAside(Tracks[1].IsThereAnyVehiclePresent(PlayerCar.transform.position.x, RangeOfPlayerHorn, 0f), 0, false);
				}
				else
				{
					//In this case, the vehicle might move forward too (as the track is 1 way).
					//So, it will be 50:50 percentage for the vehicle to move either side ways or forward
					if (UnityEngine.Random.Range(0, 2) == 0)
					{
						AskTheTrackToMoveTheVehicleAside(Tracks[1].IsThereAnyVehiclePresent(PlayerCar.transform.position.x, RangeOfPlayerHorn, 0f), 0, false);
					}
					else
					{
						AskTheTrackToMoveTheVehicleAside(Tracks[1].IsThereAnyVehiclePresent(PlayerCar.transform.position.x, RangeOfPlayerHorn, 0f), 2, true);
					}
				}
			}
			//If the player is currently on Track 3
			else if (IsWithInTheTrack(2))
			{
				if (GameMode == GameModes.TWO_WAY)
				{
					AskTheTrackToMoveTheVehicleAside(Tracks[2].IsThereAnyVehiclePresent(PlayerCar.transform.position.x, RangeOfPlayerHorn, 0f), 3, true);
				}
				else
				{
					//In this case, the vehicle might move forward too (as the track is 1 way).
					//So, it will be 50:50 percentage for the vehicle to move either side ways or forward
					if (UnityEngine.Random.Range(0, 2) == 0)
					{
						AskTheTrackToMoveTheVehicleAside(Tracks[2].IsThereAnyVehiclePresent(PlayerCar.transform.position.x, RangeOfPlayerHorn, 0f), 3, true);
					}
					else
					{
						AskTheTrackToMoveTheVehicleAside(Tracks[2].IsThereAnyVehiclePresent(PlayerCar.transform.position.x, RangeOfPlayerHorn, 0f), 1, false);
					}
				}
			}
			//If the player is currently on Track 4
			else if (IsWithInTheTrack(3))
			{
				AskTheTrackToMoveTheVehicleAside(Tracks[3].IsThereAnyVehiclePresent(PlayerCar.transform.position.x, RangeOfPlayerHorn, 0f), 2, false);
			}
		}
	}
	private void AskTheTrackToMoveTheVehicleAside(TrafficVehicle Vehicle, int TargetTrackIndex, Boolean IsRightSideMovement)
	{
		// Does nothing when the horn found no vehicle, or when the lookup on the target lane
		// around the player's x, using the car's length, finds something; otherwise the move runs
		// as a coroutine.
		if (Vehicle == null)
		{
			return;
		}
		if (Tracks[TargetTrackIndex].IsThereAnyVehiclePresent(PlayerCar.transform.position.x, PlayerCar.LengthInWorldSize, PlayerCar.LengthInWorldSize) == null)
		{
			// The string overload of StartCoroutine takes a single argument, so vehicle, target z
			// and direction travel packed in an object array.
			var AsyncParams = new object[]
			{
				Vehicle,
				Tracks[TargetTrackIndex].transform.position.z,
				IsRightSideMovement
			};
			StartCoroutine("MoveVehicleAside", AsyncParams);
		}
	}
	public Boolean IsWithInTheTrack(int TrackIndex)
	{
		// An open interval of ±1 around the lane's z: a lane at z 4 contains the car only for z
		// strictly between 3 and 5.
		return PlayerCar.transform.position.z > Tracks[TrackIndex].transform.position.z - 1f
			&& PlayerCar.transform.position.z < Tracks[TrackIndex].transform.position.z + 1f;
	}
	private IEnumerator MoveVehicleAside(object[] Params)
	{
		var Vehicle = (TrafficVehicle)Params[0];
		var TargetPosZ = (float)Params[1];
		var IsRightSideMovement = (Boolean)Params[2];
		IsVehicleMovingAside = true;
		if (IsRightSideMovement == true)
		{
			// Right-side movement sets a negative z speed and waits until z reaches the target or
			// goes below it, so it expects the target lane to lie at lower z.
			Vehicle.Speed.z = -2f;
			// The loop also ends if the vehicle is destroyed, since a destroyed Unity object
			// compares equal to null.
			while (Vehicle != null && Vehicle.transform.position.z > TargetPosZ)
			{
				yield return null;
			}
			Vehicle.Speed.z = 0f;
		}
		else
		{
			Vehicle.Speed.z = 2f;
			while (Vehicle != null && Vehicle.transform.position.z < TargetPosZ)
			{
				yield return null;
			}
			Vehicle.Speed.z = 0f;
		}
		// Released after either direction finishes, so the horn can move another vehicle.
		IsVehicleMovingAside = false;
	}
}
