/*
 * Keeps one persistent GameData record for the session. On Start the object is kept across scene
 * loads, the record is read from a binary file in the app's persistent data folder (or created
 * fresh), the current version is stamped, and a version change clears the one-time flags and
 * saves. Other code reads and changes GameData directly and must call SaveGameData for changes to
 * survive a restart. The enum helpers map car models and game modes to the stored integer indexes,
 * and CanShowRateNowPopupNow decides the rate prompt from the stored response code.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SharedObject : MonoBehaviour {

	public enum AutoModel{
	
		CLASSIC_YELLOW,
		HOT_RED,
		ARMY_GREEN,
		MODERN_WHITE,
		SKY_BLUE
		
	}

	public GameData GameData;
	public bool HasUserAuthenticatedByGPGS;

	void Start () {

		HasUserAuthenticatedByGPGS = false;
		DontDestroyOnLoad(this);
		// Loading must come first, since the version check reads GameData and the
		// AppCurrentVersion that LoadGameData sets.
		LoadGameData ();
		CheckIfNewVersion ();

	}

	private void CheckIfNewVersion(){

		// After an update the stored version differs from the 5 set at load, so the flags are
		// cleared, free cash set to 5 and the rate response reset to 0. Saving here stops the
		// reset from repeating on the next start.
		if (GameData.AppStoredVersion != GameData.AppCurrentVersion) {

			GameData.AppStoredVersion = GameData.AppCurrentVersion;
			GameData.HasFacebookLiked = false;
			GameData.HasTwitterTweeted = false;
			GameData.HasRatingDone = false;
			GameData.HasGooglePlused = false;
			GameData.TotalFreeCashAvailability = 5;
			GameData.UserResponseForRateNow = 0;
			SaveGameData ();

		}
	
	}

	public void SaveGameData(){

		BinaryFormatter BinaryF = new BinaryFormatter ();
		// File.Create truncates or creates the file, so each save replaces the whole record.
		FileStream FileS = File.Create (Application.persistentDataPath + "/SavedGames.gd");
		BinaryF.Serialize (FileS, GameData);
		FileS.Close ();

	}

	public void LoadGameData(){

		if (File.Exists (Application.persistentDataPath + "/SavedGames.gd")) {

			BinaryFormatter BinaryF = new BinaryFormatter ();
			FileStream FileS = File.Open (Application.persistentDataPath + "/SavedGames.gd", FileMode.Open);
			// A save that can't be read, corrupt or of another layout, gives way to a new one.
			try {
				GameData = (GameData)BinaryF.Deserialize (FileS);
			} catch (Exception) {
				GameData = new GameData ();
			}
			FileS.Close ();

		} else {

			GameData = new GameData ();

		}

		// Set after every load, so the current version never comes from the file.
		GameData.AppCurrentVersion = 5;

	}

	public bool CanShowRateNowPopupNow(){

		DateTime TodaysDate = DateTime.Now;

		// Code 0 waits for TotalCash above 10. Codes 1, 2 and 3 wait more than 30, 1 and 3 days
		// after LastRateNowShown. For example, code 3 shown two days ago gives false. Any other
		// code never shows the prompt.
		switch (GameData.UserResponseForRateNow) {

		case 0:
			return (GameData.TotalCash > 10);
		case 1:
			return ((TodaysDate - GameData.LastRateNowShown).TotalDays > 30);
		case 2:
			return ((TodaysDate - GameData.LastRateNowShown).TotalDays > 1);
		case 3:
			return ((TodaysDate - GameData.LastRateNowShown).TotalDays > 3);
		default:
			return false;

		}

	}

	public void SetAutoModel(AutoModel Model){

		// Stored indexes don't follow the enum's order: SKY_BLUE is 1 and HOT_RED is 4.
		// GetAutoModel mirrors this mapping, so both must change together.
		switch (Model) {

		case AutoModel.CLASSIC_YELLOW:
			GameData.AutoModelIndex = 0;
			break;
		case AutoModel.SKY_BLUE:
			GameData.AutoModelIndex = 1;
			break;
		case AutoModel.ARMY_GREEN:
			GameData.AutoModelIndex = 2;
			break;
		case AutoModel.MODERN_WHITE:
			GameData.AutoModelIndex = 3;
			break;
		case AutoModel.HOT_RED:
			GameData.AutoModelIndex = 4;
			break;
		default:
			GameData.AutoModelIndex = 0;
			break;

		}

	}

	public AutoModel GetAutoModel(){

		switch (GameData.AutoModelIndex) {

		case 0:
			return AutoModel.CLASSIC_YELLOW;
		case 1:
			return AutoModel.SKY_BLUE;
		case 2:
			return AutoModel.ARMY_GREEN;
		case 3:
			return AutoModel.MODERN_WHITE;
		case 4:
			return AutoModel.HOT_RED;
		default:
			return AutoModel.CLASSIC_YELLOW;

		}

	}

	public void SetGameModeIndex(GameController.GameModes GameMode){

		// A mode without a case leaves GameModeIndex unchanged. GetGameModeIndex maps any index
		// outside 0 to 6 back to ONE_WAY.
		switch (GameMode) {

		case GameController.GameModes.ONE_WAY:
			GameData.GameModeIndex = 0;
			break;
		case GameController.GameModes.TWO_WAY:
			GameData.GameModeIndex = 1;
			break;
		case GameController.GameModes.TIME_TRIAL_1:
			GameData.GameModeIndex = 2;
			break;
		case GameController.GameModes.TIME_TRIAL_2:
			GameData.GameModeIndex = 3;
			break;
		case GameController.GameModes.TIME_TRIAL_3:
			GameData.GameModeIndex = 4;
			break;
		case GameController.GameModes.TIME_TRIAL_4:
			GameData.GameModeIndex = 5;
			break;
		case GameController.GameModes.POLICE_CHASE:
			GameData.GameModeIndex = 6;
			break;

		}

	}

	public GameController.GameModes GetGameModeIndex(){

		switch (GameData.GameModeIndex) {

		case 0:
			return GameController.GameModes.ONE_WAY;
		case 1:
			return GameController.GameModes.TWO_WAY;
		case 2:
			return GameController.GameModes.TIME_TRIAL_1;
		case 3:
			return GameController.GameModes.TIME_TRIAL_2;
		case 4:
			return GameController.GameModes.TIME_TRIAL_3;
		case 5:
			return GameController.GameModes.TIME_TRIAL_4;
		case 6:
			return GameController.GameModes.POLICE_CHASE;
		default:
			return GameController.GameModes.ONE_WAY;

		}

	}

}
