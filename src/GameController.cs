using UnityEngine;

/// <summary>
/// Runs the game: starts a run, stops it when the player dies unprotected and opens the continue
/// screen, and goes on after a continue, which costs one more heart each time in a run.
/// </summary>
public class GameController : MonoBehaviour {

    public enum Bonus
    {
        Magnet,
        Protection,
        HighJump,
        Rocket
    }

    // Units per second forward; at 25 the player passes the 0.5-unit crash probe in one step.
    public float forwardForce = 25;
    public float sideForce = 15;
    public float jumpHeight = 1.5f;
    public float jumpSpeed = 8;
    public float jumpTime = 0.3f;
    public float jumpDownForce = 5;

    public PlayerController player;
    public ContinueScreen continueScreen;

    public bool IsGameStarted { get; private set; }
    public float GameTimeScale { get; private set; }
    public int ContinuesInRow { get; private set; }

    void Awake()
    {
        GameTimeScale = 1;
        ContinuesInRow = 1;
    }

    void Start()
    {
        player.OnPlayerDead += OnPlayerDead;
        continueScreen.OnOkPressed += OnContinue;
    }

    void StartGame()
    {
        ContinuesInRow = 1;
        player.PreparePlayer();
        IsGameStarted = true;
    }

    void OnPlayerDead(bool isProtected)
    {
        if (!isProtected)
        {
            IsGameStarted = false;
            MainScreen.Instance().SetActiveScreen(continueScreen.gameObject, false);
        }
    }

    void OnContinue()
    {
        ContinuesInRow++;
        player.PreparePlayer();
        IsGameStarted = true;
    }
}
