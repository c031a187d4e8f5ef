/*
 * A [Serializable] bag of public fields for game settings, unlock flags, scores, cash and
 * rate-prompt state, so a serializer can write and read the whole object at once. The constructor
 * sets the values a fresh instance starts from.
 */
using System;

[Serializable]
public class GameData
{
    /// <summary>
    /// The field initializer runs before the constructor body, so a new instance starts with this
    /// at 1 while AppStoredVersion starts at 0.
    /// </summary>
    public int AppCurrentVersion = 1;
    public int AppStoredVersion;
    public int AutoModelIndex;
    public int GameModeIndex;
    public bool HasFacebookLiked;
    public bool HasGooglePlused;
    public bool HasPoliceChaseEnabled;
    public bool HasRatingDone;
    public bool HasTimeTrialEnabled;
    public bool HasTwitterTweeted;
    public bool IsAuto2Unlocked;
    public bool IsAuto3Unlocked;
    public bool IsAuto4Unlocked;
    public bool IsAuto5Unlocked;
    public bool IsCruiseActive;
    public bool IsCruiseEnabled;
    public bool IsMusicOn;
    public bool IsNightModeActive;
    public bool IsNightModeEnabled;
    public bool IsPoliceChaseModeEnabled;
    public bool IsSoundOn;
    public bool IsTiltEnabled;
    public bool IsTimeTrialModeEnabled;
    public bool IsWheel2Unlocked;
    public bool IsWheel3Unlocked;
    public bool IsWheel4Unlocked;
    public bool IsWheel5Unlocked;
    public DateTime LastRateNowShown;
    public int PlayerAutoIndex;
    public int Score1;
    public int Score2;
    public int Score3;
    public int Score4;
    public int Score5;
    public int Score6;
    public int Score7;
    public int TotalCash;
    public int TotalFreeCashAvailability;
    public int UserResponseForRateNow;

    /// <summary>
    /// Fields not set here keep the C# defaults: false, 0 and DateTime.MinValue.
    /// </summary>
    public GameData()
    {
        IsSoundOn = true;
        IsMusicOn = true;
        IsTiltEnabled = false;
        UserResponseForRateNow = 0;
        TotalCash = 0;
        TotalFreeCashAvailability = 4;
    }
}
