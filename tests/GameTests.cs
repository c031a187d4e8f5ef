/*
 * Drives the game headlessly, one test per instance. Each test starts the game against its own
 * temporary save folder and sends text commands through Game.Command to click, press, tilt and
 * advance time, then checks the scene objects, HUD texts and saved data. The helper properties
 * look objects up anew on each use, so they follow any rerun of Game.Start or change of scene.
 * Play and Place set up a quiet round and single cars, so each test controls what happens on the
 * road. The assembly attribute runs the tests one at a time, since they share the process
 * environment variable and the game's static scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// One test a job, through the scene that the start builds and its commands, each with its own save
// folder; then the rules that those jobs rest on.
public class GameTests : IDisposable {

	/// <summary>
	/// A field initializer runs before the constructor body, so the folder exists before it is
	/// handed to the game; xUnit builds a new instance for each test, so no two tests share a save.
	/// </summary>
	private readonly string Folder = Directory.CreateTempSubdirectory ().FullName;

	/// <summary>
	/// The variable must be set before Game.Start, which writes SavedGames.gd into that folder on
	/// the first start.
	/// </summary>
	public GameTests () {
		Environment.SetEnvironmentVariable ("PERSISTENT_DATA_PATH", Folder);
		Game.Start ();
	}

	/// <summary>
	/// xUnit calls this after each test; the recursive delete also removes the save file written
	/// inside.
	/// </summary>
	public void Dispose () {
		Directory.Delete (Folder, true);
	}

	/// <summary>
	/// FindObjectOfType returns null when no such object is in the scene, as after the home test
	/// leaves the game scene.
	/// </summary>
	private static SharedObject Shared { get { return Object.FindObjectOfType<SharedObject> (); } }

	private static GameController Controller { get { return Object.FindObjectOfType<GameController> (); } }

	private static HUDController HUD { get { return Object.FindObjectOfType<HUDController> (); } }

	private static Transform Player { get { return GameObject.FindGameObjectWithTag ("Player").transform; } }

	/// <summary>
	/// Commands run in order and their output is thrown away.
	/// </summary>
	private static void Run (params string [] Lines) {
		foreach (string Line in Lines) {
			Game.Command (Line, TextWriter.Null);
		}
	}

	// Plays a round of the mode until just after GO; with no traffic unless asked for.
	private static void Play (string Mode, bool HasTraffic = false) {
		Run ("mode " + Mode, "play");
		if (!HasTraffic) {
			// Pushing both spawn distances to a million units keeps spawned traffic out of reach,
			// so only cars from Place meet the player.
			Controller.VehicleSpwanMinDistance = Controller.VehicleSpwanMaxDistance = 1e6f;
		}
		// Two and a half seconds clears the countdown, whose GO ends at 0.25 + 4 × 0.5 = 2.25
		// seconds.
		Run ("wait 2.5");
	}

	// A standing car on the lane, that far ahead of the player.
	private static TrafficVehicle Place (int Lane, float Ahead) {
		Track Track = Controller.Tracks [Lane];
		// Prefab 0 goes at the lane's z with y 0; its speed is left as the prefab has it.
		TrafficVehicle Vehicle = Object.Instantiate (Controller.TrafficVehicles [0], new Vector3 (Player.position.x + Ahead, 0f, Track.transform.position.z), Quaternion.identity);
		// Registering with the track is what lets the track count the car, as the restart test
		// checks.
		Track.AddVehicle (Vehicle);
		return Vehicle;
	}

	[Fact]
	public void Save_FirstStartWritesTheNewVersion_LaterStartsLoadIt () {
		Assert.True (File.Exists (Path.Combine (Folder, "SavedGames.gd")));
		// A fresh save carries version 5 and starts with 5 free cash.
		Assert.Equal (5, Shared.GameData.AppStoredVersion);
		Assert.Equal (5, Shared.GameData.TotalFreeCashAvailability);
		// The save command writes the file, and the next Game.Start reads the values back from it.
		Run ("set TotalCash 42", "set Score7 300", "set TotalFreeCashAvailability 2", "save");
		Game.Start ();
		Assert.Equal (42, Shared.GameData.TotalCash);
		Assert.Equal (300, Shared.GameData.Score7);
		Assert.Equal (2, Shared.GameData.TotalFreeCashAvailability);
		// A save of an older version gets the new version's values.
		Run ("set AppStoredVersion 1", "set HasRatingDone True", "save");
		Game.Start ();
		// Because version 1 is older, HasRatingDone and the free cash are reset while TotalCash
		// survives.
		Assert.False (Shared.GameData.HasRatingDone);
		Assert.Equal (5, Shared.GameData.TotalFreeCashAvailability);
		Assert.Equal (42, Shared.GameData.TotalCash);
		// A save that can't be read gives way to a new one.
		File.WriteAllText (Path.Combine (Folder, "SavedGames.gd"), "not a save");
		Game.Start ();
		// An unreadable file is replaced with defaults: no cash and version 5.
		Assert.Equal (0, Shared.GameData.TotalCash);
		Assert.Equal (5, Shared.GameData.AppStoredVersion);
	}

	[Fact]
	public void AutoChoice_PaintsThePlayer () {
		foreach (SharedObject.AutoModel Model in Enum.GetValues<SharedObject.AutoModel> ()) {
			Shared.SetAutoModel (Model);
			Assert.Equal (Model, Shared.GetAutoModel ());
		}
		Run ("auto HOT_RED", "play");
		Assert.Equal ("HOT_RED", Player.GetComponent<Renderer> ().material.name);
	}

	[Theory]
	[InlineData ("ONE_WAY", "OUTGOING OUTGOING OUTGOING OUTGOING")]
	[InlineData ("TWO_WAY", "OUTGOING OUTGOING INCOMING INCOMING")]
	public void ModeChoice_SetsTheLanes (string Mode, string Directions) {
		foreach (GameController.GameModes Each in Enum.GetValues<GameController.GameModes> ()) {
			Shared.SetGameModeIndex (Each);
			Assert.Equal (Each, Shared.GetGameModeIndex ());
		}
		Run ("mode " + Mode, "play");
		// The lane directions are joined in track order, as enum names.
		Assert.Equal (Directions, string.Join (" ", Controller.Tracks.Select (Lane => Lane.Direction)));
	}

	[Fact]
	public void RateNow_FollowsTheSavedAnswer () {
		GameData Data = Shared.GameData;
		Data.TotalCash = 10;
		// The popup needs more than 10 cash: 10 is refused and 11 allowed.
		Assert.False (Shared.CanShowRateNowPopupNow ());
		Data.TotalCash = 11;
		Assert.True (Shared.CanShowRateNowPopupNow ());
		// Answers 1, 2 and 3 ask again 30, 1 and 3 days after the popup was last shown.
		foreach ((int Answer, int Days) in new [] { (1, 30), (2, 1), (3, 3) }) {
			Data.UserResponseForRateNow = Answer;
			// 0.01 of a day, about 14 minutes, on either side of each wait checks the boundary.
			Data.LastRateNowShown = DateTime.Now.AddDays (0.01 - Days);
			Assert.False (Shared.CanShowRateNowPopupNow ());
			Data.LastRateNowShown = DateTime.Now.AddDays (-0.01 - Days);
			Assert.True (Shared.CanShowRateNowPopupNow ());
		}
		// Answer 4 never allows the popup again.
		Data.UserResponseForRateNow = 4;
		Assert.False (Shared.CanShowRateNowPopupNow ());
	}

	[Fact]
	public void Countdown_Shows321GoThenTheGameRuns () {
		Run ("play", "down UpArrow", "wait 0.25");
		foreach (string Shown in new [] { "3", "2", "1", "GO" }) {
			// Play/pause waits for GO.
			Run ("click PlayPause");
			// Texts change every 0.5 seconds from 0.25 seconds on, and the held UpArrow leaves the
			// car at 0 until GO.
			Assert.Equal (Shown, Controller.StartText.text);
			Assert.True (Controller.StartText.gameObject.activeInHierarchy);
			Assert.Equal (0f, Player.position.x);
			Run ("wait 0.5");
		}
		Assert.False (Controller.StartText.gameObject.activeInHierarchy);
		Assert.True (Player.position.x > 0f);
	}

	[Fact]
	public void Driving_MovesTheCarAndRaisesTheHud () {
		Play ("ONE_WAY");
		Run ("down UpArrow", "wait 2");
		int Speed = int.Parse (HUD.SpeedText.text);
		float Distance = float.Parse (HUD.DistanceText.text);
		Run ("wait 3");
		// The speed text parses as a whole number, the distance as a decimal.
		Assert.True (Speed > 0 && int.Parse (HUD.SpeedText.text) > Speed);
		Assert.True (float.Parse (HUD.DistanceText.text) > Distance);
		TrackManager Roads = Object.FindObjectOfType<TrackManager> ();
		Assert.True (Roads.CamPosIn50s >= 2);
		// Each counted road piece is worth 5 points, so 3 pieces give 15.
		Assert.Equal (Roads.CamPosIn50s * 5, HUD.PlayerScore);
	}

	[Theory]
	[InlineData ("TWO_WAY")]
	[InlineData ("POLICE_CHASE")]
	public void Traffic_SpawnsAheadInTheLanesDirectionAndIsRecycledBehind (string Mode) {
		Play (Mode, true);
		// Between two lanes no vehicle hits the car.
		Player.position = new Vector3 (0f, 0f, 2f);
		Run ("down UpArrow");
		HashSet<TrafficVehicle> Seen = new HashSet<TrafficVehicle> ();
		// 60 steps of half a second watch 30 seconds of traffic.
		for (int i = 0; i < 60; i++) {
			Run ("wait 0.5");
			foreach (TrafficVehicle Vehicle in Engine.Objects.Select (Item => Item.GetComponent<TrafficVehicle> ()).Where (Vehicle => Vehicle != null)) {
				// Single throws unless the car sits on exactly one lane's z.
				Track Lane = Controller.Tracks.Single (Each => Each.transform.position.z == Vehicle.transform.position.z);
				Assert.Equal (Lane.Direction == Track.TrafficDirection.OUTGOING ? -10f : 10f, Vehicle.Speed.x);
				// A vehicle seen for the first time must be ahead of the player.
				Assert.True (Seen.Contains (Vehicle) || Vehicle.transform.position.x > Player.position.x);
				// A vehicle's front end must never fall more than 10 units behind the camera, so
				// it is recycled before then.
				Assert.True (Vehicle.transform.position.x + Vehicle.HalfLengthInMeters > Camera.main.transform.position.x - 10f);
				Seen.Add (Vehicle);
			}
		}
		// Unity compares destroyed objects equal to null, so more than 10 seen vehicles were
		// recycled.
		Assert.True (Seen.Count (Vehicle => Vehicle == null) > 10);
		Assert.Equal (Mode == "POLICE_CHASE", Seen.Any (Vehicle => Vehicle.name == "Barricade(Clone)"));
		Assert.Equal (Mode == "POLICE_CHASE", Seen.Any (Vehicle => Vehicle.name == "Car(Clone)" && Vehicle.IsStandStillObject));
	}

	[Fact]
	public void Crash_EndsTheRoundCountsTheCoinsSavesAndShowsTheAd () {
		Play ("ONE_WAY");
		// With the flag set, the round's score is reported to the local social platform.
		Shared.HasUserAuthenticatedByGPGS = true;
		HUD.AddScore (123);
		Place (1, 4f);
		Run ("down UpArrow", "wait 1.5");
		Assert.True (Controller.GameOverText.gameObject.activeInHierarchy);
		Assert.Equal ("123", Controller.YourScoreText.text);
		// The best score shown is the earlier one, 0, not this round's 123.
		Assert.Equal ("0", Controller.HighScoreText.text);
		Assert.False (Controller.HomeButton.gameObject.activeInHierarchy);
		Run ("wait 3.5");
		// Coins are a tenth of the score with the rest dropped: 123 gives 12.
		Assert.Equal ("12", Controller.CoinsText.text);
		Assert.Equal ("12", Controller.TotalCoinsText.text);
		Assert.True (Controller.GameOverPad.gameObject.activeInHierarchy);
		Assert.True (Controller.HomeButton.gameObject.activeInHierarchy && Controller.PlayButton.gameObject.activeInHierarchy);
		Assert.Equal ("LEADERBOARD_ID_PLACEHOLDER 123", Local.Reports [0]);
		// Five reports carry 12.3, a tenth of the score of 123.
		Assert.Equal (5, Local.Reports.Count (Report => Report.Contains (" 12.3")));
		// A fresh start reads the save written at game over.
		Game.Start ();
		Assert.Equal (12, Shared.GameData.TotalCash);
		Assert.Equal (123, Shared.GameData.Score1);
	}

	[Fact]
	public void CloseCall_PassingVehiclesInTheLanesBesideScoresOnceEach () {
		Play ("ONE_WAY");
		Place (0, 5f);
		Place (2, 10f);
		Run ("down UpArrow", "wait 2");
		// Passing a car in each lane beside the player's gives 10 points each at low speed,
		// counted once, so 20.
		Assert.Equal (20, HUD.PlayerScore);
		Assert.True (Player.position.x > 12f);
	}

	[Theory]
	[InlineData (29, 10)]
	[InlineData (30, 20)]
	[InlineData (50, 30)]
	[InlineData (70, 40)]
	public void CloseCall_ScoresBySpeedBandWhilePlaying (int Speed, int Points) {
		Play ("ONE_WAY");
		HUD.SpeedInKMPH = Speed;
		Controller.PlayerCloseCall ();
		Assert.Equal (Points, HUD.PlayerScore);
		Run ("click PlayPause");
		// While paused, a close call adds nothing.
		Controller.PlayerCloseCall ();
		Assert.Equal (Points, HUD.PlayerScore);
	}

	[Theory]
	[InlineData ("click PlayPause")]
	[InlineData ("press Escape")]
	[InlineData ("background")]
	public void Pause_HoldsTheRoundUntilPlayPause (string Pause) {
		Play ("ONE_WAY");
		TrafficVehicle Vehicle = Place (3, 30f);
		Vehicle.Speed = new Vector3 (-10f, 0f, 0f);
		// Coming back to the foreground does not resume the round.
		Run ("down UpArrow", "wait 1", Pause, "wait 0.5", "foreground");
		float X = Player.position.x;
		float VehicleX = Vehicle.transform.position.x;
		Run ("wait 1");
		Assert.Equal (X, Player.position.x);
		// A car with its own speed freezes too.
		Assert.Equal (VehicleX, Vehicle.transform.position.x);
		Assert.True (Controller.PauseText.gameObject.activeInHierarchy);
		Assert.Equal ("PlayIcon", Controller.PlayPauseImage.sprite.name);
		Run ("click PlayPause", "wait 0.5");
		Assert.True (Player.position.x > X && Vehicle.transform.position.x < VehicleX);
		Assert.False (Controller.PauseText.gameObject.activeInHierarchy);
		Assert.Equal ("PauseIcon", Controller.PlayPauseImage.sprite.name);
	}

	[Theory]
	[InlineData ("TIME_TRIAL_1", "02:00", "01:59", "01:05")]
	[InlineData ("TIME_TRIAL_4", "15:00", "14:59", "14:05")]
	public void TimeTrial_CountsDownInMinutesAndSeconds (string Mode, string First, string Second, string Later) {
		Play (Mode);
		Assert.True (Controller.TimeCounterPanel.gameObject.activeInHierarchy);
		// 55 seconds after GO, two minutes read 01:05.
		Assert.Equal (First, Controller.TimeCounterText.text);
		Run ("wait 1");
		Assert.Equal (Second, Controller.TimeCounterText.text);
		Run ("wait 54");
		Assert.Equal (Later, Controller.TimeCounterText.text);
	}

	[Fact]
	public void TimeTrial_TimeOutEndsTheRound () {
		Play ("TIME_TRIAL_1");
		// After one second of speed the car coasts until the clock runs out.
		Run ("down UpArrow", "wait 1", "up UpArrow", "wait 119");
		Assert.Equal ("00:00", Controller.TimeCounterText.text);
		Assert.False (Controller.GameOverText.gameObject.activeInHierarchy);
		Run ("wait 1");
		// Game over comes one second after 00:00 is shown, and the car is back at x = 0.
		Assert.True (Controller.GameOverText.gameObject.activeInHierarchy);
		Assert.Equal (0f, Player.position.x);
	}

	[Fact]
	public void TimeTrial_ReachingTheTargetAddsTheBonus () {
		Play ("TIME_TRIAL_1");
		Run ("down UpArrow", "wait 30");
		// The top speed passes the top close-call band.
		Assert.True (HUD.SpeedInKMPH >= 70);
		Run ("wait 25");
		Assert.True (Controller.CongratsText.gameObject.activeInHierarchy);
		Assert.False (Controller.GameOverText.gameObject.activeInHierarchy);
		// 40 or 41 road pieces of 5 points on the 2,000 units, and 50 for the win.
		Assert.Contains (Controller.YourScoreText.text, new [] { "250", "255" });
	}

	[Fact]
	public void Restart_PlayStartsANewRoundFromTheStartLine () {
		Play ("ONE_WAY");
		HUD.AddScore (50);
		Place (1, 30f);
		Run ("down UpArrow", "wait 5", "up UpArrow", "click Play", "wait 0.1");
		// Play after a crash puts the car back at the start, clears the score and empties every
		// lane.
		Assert.Equal (0f, Player.position.x);
		Assert.Equal ("0", HUD.ScoreText.text);
		Assert.All (Controller.Tracks, Lane => Assert.Equal (0, Lane.GetTotalVehiclesOnTrack ()));
		Run ("wait 0.3");
		Assert.Equal ("3", Controller.StartText.text);
		Run ("click PlayPause");
		// A PlayPause click in the countdown opens neither the pad nor the Play button.
		Assert.False (Controller.GameOverPad.gameObject.activeInHierarchy || Controller.PlayButton.gameObject.activeInHierarchy);
		Run ("wait 2.2", "down UpArrow", "wait 1");
		Assert.True (Player.position.x > 0f);
		// Speed starts again from zero, so after a second it is still at most 30.
		Assert.InRange (HUD.SpeedInKMPH, 1, 30);
		// A lower score keeps the best one.
		Place (1, 3f);
		Run ("wait 2");
		Assert.Equal ("50", Controller.HighScoreText.text);
		Assert.Equal (50, Shared.GameData.Score1);
	}

	[Theory]
	[InlineData ("click Home")]
	[InlineData ("press Escape")]
	public void Home_LoadsTheLaunchScene (string Home) {
		Play ("ONE_WAY");
		Place (1, 4f);
		Run ("down UpArrow", "wait 2", Home, "wait 0.5");
		// After game over, Home and Escape both leave the game scene, while SharedObject stays.
		Assert.Equal ("LaunchScene", Engine.SceneName);
		Assert.Null (GameObject.FindGameObjectWithTag ("GameController"));
		Assert.NotNull (Shared);
	}

	[Fact]
	public void Horn_MovesTheVehicleAheadIntoAFreeLaneBeside () {
		Play ("TWO_WAY");
		TrafficVehicle Behind = Place (1, -10f);
		TrafficVehicle Ahead = Place (1, 20f);
		TrafficVehicle Beside = Place (0, 0f);
		Run ("click Horn", "wait 1.5");
		// The car beside at x = 0 blocks the free lane, so the car ahead stays at z = 1.
		Assert.Equal (1f, Ahead.transform.position.z);
		Beside.transform.position = new Vector3 (-100f, 0f, 3f);
		Run ("click Horn", "wait 1.5");
		// With that lane free, the car moves to about z = 3 and its sideways speed returns to 0.
		Assert.InRange (Ahead.transform.position.z, 3f, 3.1f);
		Assert.Equal (0f, Ahead.Speed.z);
		// Only the car ahead moves; the one behind keeps its lane.
		Assert.Equal (1f, Behind.transform.position.z);
		Assert.Equal (2, HUD.GetComponent<AudioSource> ().PlayCount);
	}

	[Fact]
	public void Cruise_HoldsTheSpeedUntilTheBrakeOrACrash () {
		Play ("ONE_WAY");
		// The button stays hidden until IsCruiseEnabled is saved and a new round is played.
		Assert.False (Controller.CruiseButton.gameObject.activeInHierarchy);
		Run ("set IsCruiseEnabled True");
		Play ("ONE_WAY");
		// Alpha 0.4 marks cruise off and 1 marks it on.
		Assert.Equal (0.4f, Controller.CruiseButton.image.color.a);
		Run ("down UpArrow", "wait 2", "up UpArrow", "click Cruise");
		Assert.Equal (1f, Controller.CruiseButton.image.color.a);
		float X = Player.position.x;
		Run ("wait 1");
		float Step = Player.position.x - X;
		Run ("wait 1");
		// Equal distances in two seconds in a row, to two decimals, show a steady speed.
		Assert.Equal (Step, Player.position.x - X - Step, 2);
		Run ("press DownArrow");
		Assert.Equal (0.4f, Controller.CruiseButton.image.color.a);
		X = Player.position.x;
		Run ("wait 1");
		// The brake ends cruise, and speed drops by more than 1 unit per second.
		Assert.True (Player.position.x - X < Step - 1f);
		Run ("click Cruise");
		Place (1, 10f);
		Run ("wait 2");
		Assert.True (Controller.GameOverText.gameObject.activeInHierarchy);
		// A crash also turns cruise off.
		Assert.False (Shared.GameData.IsCruiseActive);
		Assert.Equal (0.4f, Controller.CruiseButton.image.color.a);
	}

	[Theory]
	[InlineData (true)]
	[InlineData (false)]
	public void Controls_SteerByTiltOrByTheArrows (bool IsTiltEnabled) {
		Run ("set IsTiltEnabled " + IsTiltEnabled);
		Play ("ONE_WAY");
		// Tilt control shows the group without pedals, arrow control the pedal group.
		Assert.Equal (IsTiltEnabled, Controller.PedalNoControlsGroup.gameObject.activeInHierarchy);
		Assert.Equal (!IsTiltEnabled, Controller.PedalControlsGroup.gameObject.activeInHierarchy);
		Run ("tilt 1", "wait 2");
		// From z = 1, tilt steers to z = -3; with arrow control the tilt is ignored.
		Assert.Equal (IsTiltEnabled ? -3f : 1f, Player.position.z);
		Run ("tilt 0", "down LeftArrow", "wait 1");
		// LeftArrow moves the car to z = 3 only under arrow control.
		Assert.Equal (IsTiltEnabled ? -3f : 3f, Player.position.z);
	}
}
