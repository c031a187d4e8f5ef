/*
 * Drives the in-game HUD. Roughly once a second while not paused, Update turns the main camera's x
 * movement into a speed, shows it with a distance read from TrackManager, and scales the player's
 * smoke with that speed. GameStarted, GamePaused, GameResumed and GameOver switch the paused flag
 * that gates Update. GameResumed also restarts the timing window.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDController : MonoBehaviour
{
    private AudioSource AudioPlayer;
    private bool HasGamePaused;

    public int PlayerScore;

    public int SpeedInKMPH;

    public Text DistanceText;
    public Text ScoreText;
    public Text SpeedText;
    
    private SharedObject SharedObject;
    private ParticleSystem SmokeParticles;
    private TrackManager TrackManager;
    
    private float TotalDeltaTime;
    private float LastCameraPosition;

    private void Awake()
    {
        SmokeParticles = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<ParticleSystem>();
        SharedObject = Object.FindObjectOfType<SharedObject>();
    }

    private void Start()
    {
        AudioPlayer = GetComponent<AudioSource>();
        TrackManager = GameObject.FindGameObjectWithTag("TrackController").GetComponent<TrackManager>();
        TotalDeltaTime = 0f;
        PlayerScore = 0;
        LastCameraPosition = Camera.main.transform.position.x;
        HasGamePaused = false;
    }

    private void Update()
    {
        if (!HasGamePaused)
        {
            TotalDeltaTime += Time.deltaTime;
            // The window closes only once more than one second has passed, and any time past that
            // is dropped when the counter is reset.
            if (TotalDeltaTime > 1f)
            {
                // Example: a CamPosIn10s of 12345 displays as "123.45".
                DistanceText.text = (TrackManager.CamPosIn10s*0.01f).ToString("F2");
                // Camera moved 50 units during the window: 50 * 1.8 = 90, shown as 90.
                SpeedInKMPH =
                    Mathf.FloorToInt((Camera.main.transform.position.x - LastCameraPosition)*1.8f);
                // A speed of 90 gives 9 particles, and any speed under 10 gives none.
                SmokeParticles.maxParticles = Mathf.FloorToInt(SpeedInKMPH*0.1f);
                SpeedText.text = SpeedInKMPH.ToString();
                LastCameraPosition = Camera.main.transform.position.x;
                TotalDeltaTime = 0f;
            }
        }
    }

    public void PlayHorn()
    {
        // The horn respects the shared sound setting.
        if (SharedObject.GameData.IsSoundOn)
            AudioPlayer.Play();
    }

    public void ResetGameScoreText()
    {
        ScoreText.text = "0";
    }

    public void AddScore(int Score)
    {
        PlayerScore += Score;
        ScoreText.text = PlayerScore.ToString();
    }

    public void GameStarted()
    {
        GameResumed();
    }

    public void GameOver()
    {
        GamePaused();
        // ScoreText still shows the old score until ResetGameScoreText is called.
        PlayerScore = 0;
    }

    public void GamePaused()
    {
        HasGamePaused = true;
        // While paused, smoke is held at 2 particles whatever the last speed was.
        SmokeParticles.maxParticles = 2;
    }

    public void GameResumed()
    {
        HasGamePaused = false;
        // A new reading window from where the camera is now, which after a restart is back at the start.
        TotalDeltaTime = 0f;
        LastCameraPosition = Camera.main.transform.position.x;
    }
}
