// The start: an example that does the engine's part. No Unity loads the scripts here, so this program
// builds the launch scene and the game scene from the project's own classes on the stand-in engine in
// stubs/, as the scene files would, runs their frames at 60 a second and hands them typed commands, one a
// line on standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using Object = UnityEngine.Object;

public static class Game {

	public const float FrameTime = 1f / 60f;
	public const string Usage = "usage: mode NAME | auto NAME | set FIELD VALUE | save | play | down KEY | up KEY | press KEY | tilt X"
		+ " | click PlayPause|Home|Play|Cruise|Horn | background | foreground | wait SECONDS | show";
	private static readonly Dictionary<string, (GameObject Button, Action Click)> Buttons = new Dictionary<string, (GameObject, Action)> ();
	private static GameObject [] Panels;

	public static void Main () {
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Start ();
		string Line;
		while ((Line = Console.ReadLine ()) != null) {
			Command (Line, Console.Out);
		}
	}

	// One SharedObject for the whole run: its own Start loads the save or makes a new one, and keeps it.
	public static void Start () {
		Engine.Reset ();
		// The menu's code is not in this project: in the launch scene, commands do its part.
		Engine.Scenes ["LaunchScene"] = () => { };
		Engine.Scenes ["GameScene"] = BuildGameScene;
		new GameObject ("SharedObject").AddComponent<SharedObject> ();
		SceneManager.LoadScene ("LaunchScene");
		Engine.Frame (FrameTime);
	}

	public static void BuildGameScene () {
		GameObject Player = new GameObject ("Player") { tag = "Player" };
		Player.transform.position = new Vector3 (0f, 0f, 1f);
		Player.AddComponent<PlayerCar> ();
		Player.AddComponent<Renderer> ();
		New ("Smoke", Player.transform).AddComponent<ParticleSystem> ();
		GameObject MainCamera = new GameObject ("Main Camera") { tag = "MainCamera" };
		MainCamera.transform.position = new Vector3 (-8f, 3f, 0f);
		MainCamera.AddComponent<Camera> ();
		MainCamera.AddComponent<CameraController> ().Target = Player.transform;
		TrackManager TrackManager = new GameObject ("TrackController") { tag = "TrackController" }.AddComponent<TrackManager> ();
		TrackManager.TrackPrefabs = new [] { Engine.Prefab ("Road A").transform, Engine.Prefab ("Road B").transform };
		GameObject HUD = new GameObject ("HUDController") { tag = "HUDController" };
		HUD.AddComponent<AudioSource> ();
		HUDController HUDController = HUD.AddComponent<HUDController> ();
		HUDController.DistanceText = NewText ("DistanceText");
		HUDController.ScoreText = NewText ("ScoreText");
		HUDController.SpeedText = NewText ("SpeedText");
		GameObject ControllerObject = new GameObject ("GameController") { tag = "GameController" };
		ControllerObject.AddComponent<AudioSource> ();
		GameController Controller = ControllerObject.AddComponent<GameController> ();
		Controller.Tracks = new Track [4];
		for (int i = 0; i < 4; i++) {
			Controller.Tracks [i] = New ("Track " + (i + 1)).AddComponent<Track> ();
			Controller.Tracks [i].transform.position = new Vector3 (0f, 0f, 3f - 2f * i);
			Controller.Tracks [i].Position = (Track.TrackPosition)i;
		}
		// In the order of GameData.AutoModelIndex, as SharedObject.SetAutoModel numbers them.
		Controller.PlayerMaterials = new [] { "CLASSIC_YELLOW", "SKY_BLUE", "ARMY_GREEN", "MODERN_WHITE", "HOT_RED" }.Select (Name => new Material { name = Name }).ToArray ();
		Controller.TrafficVehicles = new [] { Vehicle ("Car", 1f), Vehicle ("Bus", 2.5f) };
		Controller.Barricade = Engine.Prefab ("Barricade").AddComponent<TrafficVehicle> ();
		Controller.Barricade.HalfLengthInMeters = 0.5f;
		Controller.Barricade.IsStandStillObject = true;
		Controller.VehicleRecycleBuffer = -2f;
		Controller.DirectionLight = New ("Directional Light").AddComponent<Light> ();
		Controller.PlayIcon = new Sprite { name = "PlayIcon" };
		Controller.PauseIcon = new Sprite { name = "PauseIcon" };
		Controller.PedalControlsGroup = New ("PedalControlsGroup").transform;
		Controller.PedalNoControlsGroup = New ("PedalNoControlsGroup").transform;
		Controller.PlayPauseImage = New ("PlayPause").AddComponent<Image> ();
		Controller.PlayPauseImage.sprite = Controller.PauseIcon;
		Controller.CruiseButton = New ("Cruise").AddComponent<Button> ();
		Controller.CruiseButton.gameObject.AddComponent<Image> ();
		Controller.StartText = NewText ("StartText");
		Controller.PauseText = NewText ("PauseText", null, false);
		Controller.GameOverText = NewText ("GameOverText", null, false);
		Controller.CongratsText = NewText ("CongratsText", null, false);
		Controller.TotalCoinsText = NewText ("TotalCoinsText");
		Controller.TimeCounterPanel = New ("TimeCounterPanel", null, false).transform;
		Controller.TimeCounterText = NewText ("TimeCounterText", Controller.TimeCounterPanel);
		Controller.GameOverPad = New ("GameOverPad", null, false).transform;
		Controller.YourScoreText = NewText ("YourScoreText", Controller.GameOverPad);
		Controller.HighScoreText = NewText ("HighScoreText", Controller.GameOverPad);
		Controller.CoinsText = NewText ("CoinsText", Controller.GameOverPad);
		Controller.HomeButton = New ("Home").transform;
		Controller.HomeButton.localPosition = new Vector3 (-120f, -200f, 0f);
		Controller.PlayButton = New ("Play").transform;
		Controller.PlayButton.localPosition = new Vector3 (120f, -200f, 0f);
		GameObject Horn = New ("Horn");
		Buttons.Clear ();
		Buttons ["PlayPause"] = (Controller.PlayPauseImage.gameObject, Controller.PlayPauseButtonClicked);
		Buttons ["Home"] = (Controller.HomeButton.gameObject, Controller.BackButtonPressed);
		Buttons ["Play"] = (Controller.PlayButton.gameObject, Controller.StartNewGame);
		Buttons ["Cruise"] = (Controller.CruiseButton.gameObject, Controller.CruiseButtonPressed);
		Buttons ["Horn"] = (Horn, () => { Controller.HornPressed (); HUDController.PlayHorn (); });
		Panels = new [] { Controller.GameOverPad.gameObject, Controller.TimeCounterPanel.gameObject, Controller.PedalControlsGroup.gameObject, Controller.PedalNoControlsGroup.gameObject };
	}

	private static GameObject New (string Name, Transform Parent = null, bool IsActive = true) {
		GameObject Item = new GameObject (Name);
		Item.transform.parent = Parent;
		Item.SetActive (IsActive);
		return Item;
	}

	private static Text NewText (string Name, Transform Parent = null, bool IsActive = true) {
		return New (Name, Parent, IsActive).AddComponent<Text> ();
	}

	private static TrafficVehicle Vehicle (string Name, float HalfLength) {
		GameObject Item = Engine.Prefab (Name);
		Item.AddComponent<Rigidbody> ();
		TrafficVehicle Vehicle = Item.AddComponent<TrafficVehicle> ();
		Vehicle.HalfLengthInMeters = HalfLength;
		return Vehicle;
	}

	public static void Command (string Line, TextWriter Output) {
		string [] Words = Line.Split (new [] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (Words.Length > 0 && !Run (Words, Output)) {
			Output.WriteLine (Usage);
		}
	}

	private static bool Run (string [] Words, TextWriter Output) {
		string Name = Words.Length > 1 ? Words [1] : "";
		SharedObject Shared = Object.FindObjectOfType<SharedObject> ();
		float Number;
		switch (Words [0]) {
		case "mode":
			GameController.GameModes Mode;
			if (!Enum.TryParse (Name, out Mode)) {
				return false;
			}
			Shared.SetGameModeIndex (Mode);
			return true;
		case "auto":
			SharedObject.AutoModel Model;
			if (!Enum.TryParse (Name, out Model)) {
				return false;
			}
			Shared.SetAutoModel (Model);
			return true;
		case "set":
			FieldInfo Field = typeof(GameData).GetField (Name);
			if (Field == null || Words.Length < 3) {
				return false;
			}
			try {
				Field.SetValue (Shared.GameData, Convert.ChangeType (Words [2], Field.FieldType, CultureInfo.InvariantCulture));
				return true;
			} catch (FormatException) {
				return false;
			}
		case "save":
			Shared.SaveGameData ();
			return true;
		case "play":
			// The scene is built at the end of the first frame and starts in the second.
			SceneManager.LoadScene ("GameScene");
			Engine.Frame (FrameTime);
			Engine.Frame (FrameTime);
			return true;
		case "down":
		case "up":
		case "press":
			KeyCode Key;
			if (!Enum.TryParse (Name, out Key)) {
				return false;
			}
			Input.SetKey (Key, Words [0] != "up");
			if (Words [0] == "press") {
				Engine.Frame (FrameTime);
				Input.SetKey (Key, false);
			}
			return true;
		case "tilt":
			if (!float.TryParse (Name, NumberStyles.Float, CultureInfo.InvariantCulture, out Number)) {
				return false;
			}
			Input.acceleration = new Vector3 (Number, 0f, 0f);
			return true;
		case "click":
			(GameObject Button, Action Click) Target;
			if (Engine.SceneName != "GameScene" || !Buttons.TryGetValue (Name, out Target)) {
				return false;
			}
			if (Target.Button.activeInHierarchy) {
				Target.Click ();
			} else {
				Output.WriteLine (Name + " is not shown");
			}
			return true;
		case "background":
		case "foreground":
			Engine.ApplicationPause (Words [0] == "background");
			return true;
		case "wait":
			if (!float.TryParse (Name, NumberStyles.Float, CultureInfo.InvariantCulture, out Number)) {
				return false;
			}
			for (int i = (int)Math.Round (Number / FrameTime); i > 0; i--) {
				Engine.Frame (FrameTime);
			}
			return true;
		case "show":
			if (Engine.SceneName == "GameScene") {
				ShowGame (Output);
			} else {
				GameData Data = Shared.GameData;
				Output.WriteLine ("cash {0}, free cash {1}, best scores {2}", Data.TotalCash, Data.TotalFreeCashAvailability,
					string.Join (" ", Data.Score1, Data.Score2, Data.Score3, Data.Score4, Data.Score5, Data.Score6, Data.Score7));
				Output.WriteLine ("mode {0}, auto {1}, rate now {2}", Shared.GetGameModeIndex (), Shared.GetAutoModel (), Shared.CanShowRateNowPopupNow () ? "yes" : "no");
			}
			return true;
		}
		return false;
	}

	private static void ShowGame (TextWriter Output) {
		GameController Controller = Object.FindObjectOfType<GameController> ();
		Transform Player = GameObject.FindGameObjectWithTag ("Player").transform;
		Output.WriteLine (string.Join (", ", Engine.Objects.Where (Item => Item.activeInHierarchy && Item.GetComponent<Text> () != null)
			.Select (Item => Item.name + " " + Item.GetComponent<Text> ().text)));
		Output.WriteLine ("shown: " + string.Join (" ", Buttons.Values.Select (Item => Item.Button).Concat (Panels).Where (Item => Item.activeInHierarchy).Select (Item => Item.name)));
		Output.WriteLine ("icon {0}, cruise alpha {1:0.0}", Controller.PlayPauseImage.sprite == null ? "none" : Controller.PlayPauseImage.sprite.name, Controller.CruiseButton.image.color.a);
		int Lane = Enumerable.Range (0, 4).FirstOrDefault (i => Controller.IsWithInTheTrack (i), -1);
		Output.WriteLine ("player x {0:0.0}, z {1:0.0}, lane {2}, {3}", Player.position.x, Player.position.z, Lane, Player.GetComponent<Renderer> ().material.name);
		List<TrafficVehicle> Traffic = Engine.Objects.Select (Item => Item.GetComponent<TrafficVehicle> ()).Where (Vehicle => Vehicle != null).ToList ();
		for (int i = 0; i < 4; i++) {
			Track Track = Controller.Tracks [i];
			Output.WriteLine ("lane {0} {1}: {2}", i, Track.Direction, string.Join (" ", Traffic.Where (Vehicle => Math.Abs (Vehicle.transform.position.z - Track.transform.position.z) <= 1f)
				.Select (Vehicle => (Vehicle.transform.position.x - Player.position.x).ToString ("0.0"))));
		}
		AudioSource Music = Controller.GetComponent<AudioSource> ();
		Output.WriteLine ("music volume {0:0.00}{1}, horn plays {2}", Music.volume, Music.mute ? " muted" : "", Object.FindObjectOfType<HUDController> ().GetComponent<AudioSource> ().PlayCount);
		Output.WriteLine ("reports: " + string.Join (", ", Local.Reports));
	}
}
