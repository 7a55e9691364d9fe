/*
 * Drives the runner: forward motion, three-lane sideways movement, jumps, obstacle hits and the
 * timed bonuses. Swipes from SlidePanel only change target state (lane, jump target height,
 * gravity). Update's MovePlayer then writes the transform toward that state each frame, scaled by
 * GameTimeScale, while FixedUpdate probes for obstacles and feeds the animator. Bonus timers count
 * down in Update during a run and report remaining seconds through events, then 0 at the end.
 * PreparePlayer resets position, bonuses, death pose and model before a run.
 */
using UnityEngine;
using System;
using System.Collections;

public class PlayerController : MonoBehaviour {


    /// <summary>
    /// Swipes add or subtract 1, so the numeric order matters; the lanes sit at x 47.9, 50 and 52.1
    /// in MovePlayer.
    /// </summary>
    public enum PlayerPosition
    {
        Left = 0,
        Middle = 1,
        Right = 2
    }

    public PlayerPosition playerPosition = PlayerPosition.Middle;

    public bool IsInvulnerable { get; private set; }

    public event Action<bool> OnPlayerDead;
    public event Action OnJumpPerformed;
    public event Action OnDodgePerformed;
    public event Action OnHeadstartFinished;
    public event Action OnProtectionActivated;
    public event Action<float> OnTimerRocketChanged;
    public event Action<float> OnTimerProtectionChanged;
    public event Action<float> OnTimerHighJumpChanged;
    public event Action<float> OnTimerMagnetChanged;

    public AnimationCurve turnCurve;
    public AnimationCurve deathCurve;
    public GameObject [] models;

    /// <summary>
    /// Also serves as the length of the downward ground-probe ray and as the halo blink interval in
    /// DisableProtection.
    /// </summary>
    private const float WALK_HEIGHT = 0.3f;
    
    private AnimationHash hash;

    private Animator playerAnimator;
    private GameController gameController;
    private Transform cachedTransform;
    private TweenRotation playerRotation;
    private SlidePanel slidePanel;
    ScreenOrientation screenOrientation;
    private Rigidbody cachedRigidbody;

    private GameObject invulHalo;
    private GameObject coinsMagnet;

    private bool isJumpStarted = false;
    private bool isJumpDone = false;
    private bool isHeadStartActive = false;

    private GameObject coinsTrigger;
    
    /// <summary>
    /// Absolute world Y that a jump or rocket climbs to, not an offset from the current height.
    /// </summary>
    private float jumpHeight;
    /// <summary>
    /// Scaled seconds spent hovering at jumpHeight; EndJump resets it.
    /// </summary>
    private float jumpTime;

    private GameObject rocket;
    /// <summary>
    /// Remaining rocket or head-start seconds; the rocket is active while this is above 0.
    /// </summary>
    private float rocketTime = 0;

    /// <summary>
    /// Seconds of protection left, counted down only while IsInvulnerable.
    /// </summary>
    private float currentProtectionTime;
    /// <summary>
    /// Handle of the running blink-out coroutine, kept so UpdateProtection starts it once per
    /// expiry rather than every frame.
    /// </summary>
    Coroutine disablingProtection = null;

    private float magnetTime = 0;
    private float highJumpTime = 0;

    /// <summary>
    /// Found by name and tag, so the SlidePanel object, the GameController and CoinsTrigger tags
    /// and the Halo, CoinsMagnet and Rocket children must exist when the player awakes.
    /// </summary>
    private void Awake()
    {
        playerAnimator = GetComponentInChildren<Animator>();
        cachedRigidbody = GetComponent<Rigidbody>();
        slidePanel = GameObject.Find("SlidePanel").GetComponent<SlidePanel>();
        slidePanel.OnSlideDone += OnSlideDone;
        cachedTransform = transform;
        invulHalo = cachedTransform.FindChild("Halo").gameObject;
        coinsMagnet = cachedTransform.FindChild("CoinsMagnet").gameObject;
        rocket = cachedTransform.FindChild("Rocket").gameObject;
        gameController = GameObject.FindWithTag("GameController").GetComponent<GameController>();
        hash = gameController.gameObject.GetComponent<AnimationHash>();
        playerRotation = GetComponentInChildren<TweenRotation>();

        coinsTrigger = GameObject.FindWithTag("CoinsTrigger");
        coinsTrigger.GetComponent<CoinsTrigger>().OnBonusPicked += OnBonusPicked;
        MainScreen.Instance().OnProtectionEnabled += OnProtectionEnabled;
        MainScreen.Instance().OnHeadstartEnabled += ActivateHeadstart;
    }

    /// <summary>
    /// Obstacle checks run only during a run, but animation speed and camera size update on every
    /// physics step, menus included.
    /// </summary>
    private void FixedUpdate()
    {
        if (gameController.IsGameStarted)
        {
            CheckCollision();
        }
        MoveAnimation();
        UpdateCameraSize();
    }

    void ActivateInvulnerability(bool value)
    {
        if (value)
        {
            // Protection lasts 40 s. Picking it again during the blink-out restarts it at 40, so
            // the pending DisableProtection sees time above 0 and leaves protection on.
            currentProtectionTime = 40;
            if(OnProtectionActivated != null) { OnProtectionActivated(); }
        }
        else
        {
            currentProtectionTime = 0;
            if(OnTimerProtectionChanged != null) { OnTimerProtectionChanged(0); }
        }
        
        IsInvulnerable = value;
        invulHalo.SetActive(value);
        disablingProtection = null;
        StopCoroutine(DisableProtection());
    }

    private void Update()
    {
        if (gameController.IsGameStarted) 
        { 
            MovePlayer();
            UpdateProtection();
            UpdateMagnet();
            UpdateHighJump();
            UpdateRocket();
        }  
    }

    void UpdateMagnet()
    {
        if (magnetTime > 0)
        {
            magnetTime -= Time.deltaTime;
            if(OnTimerMagnetChanged != null) { OnTimerMagnetChanged(magnetTime); }

            if (magnetTime <= 0)
            {
                ActivateMagnet(false);
                SoundController.Instance().EndBonus();
            }
        }
    }

    void UpdateProtection()
    {
        if (IsInvulnerable)
        {
            currentProtectionTime -= Time.deltaTime;

            if(OnTimerProtectionChanged != null) { OnTimerProtectionChanged(currentProtectionTime); }

            // At 0 the halo blinks for about 1.2 s (four 0.3 s steps) before protection ends;
            // IsInvulnerable stays true during the blink.
            if (currentProtectionTime <= 0)
            {
                if (disablingProtection == null)
                {
                    disablingProtection = StartCoroutine(DisableProtection());
                }
            }
        }
    }

    void UpdateHighJump()
    {
        if (IsHighJumpEnabled())
        {
            highJumpTime -= Time.deltaTime;
            if(OnTimerHighJumpChanged != null) { OnTimerHighJumpChanged(highJumpTime); }

            if (highJumpTime <= 0)
            {
                ActivateHighJump(false);
                SoundController.Instance().EndBonus();
            }
        }
    }

    void UpdateRocket()
    {
        if (IsRocketEnabled())
        {
            rocketTime -= Time.deltaTime;
            // Head-start time is not reported to timer listeners.
            if (!isHeadStartActive && OnTimerRocketChanged != null) { OnTimerRocketChanged(rocketTime); }
            if(rocketTime <= 0)
            {
                isHeadStartActive = false;
                ActivateRocket(false);
                SoundController.Instance().EndBonus();
            }
        }
    }

    IEnumerator DisableProtection()
    {
        invulHalo.SetActive(false);
        yield return new WaitForSeconds(WALK_HEIGHT);
        invulHalo.SetActive(true);
        yield return new WaitForSeconds(WALK_HEIGHT);
        invulHalo.SetActive(false);
        yield return new WaitForSeconds(WALK_HEIGHT);
        invulHalo.SetActive(true);
        yield return new WaitForSeconds(WALK_HEIGHT);
        
        // Skipped when protection was picked again during the blink, which leaves the halo on.
        if (currentProtectionTime <= 0)
        {
            invulHalo.SetActive(false);
            ActivateInvulnerability(false);
            disablingProtection = null;
            SoundController.Instance().EndBonus();
        }
    }

    void UpdateCameraSize()
    {
        // Reacts only to orientation changes: 6 for landscape and 10 for portrait orthographic
        // half-height. Other orientations leave the size alone.
        if (screenOrientation != Screen.orientation)
        {
            if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight)
            {
                Camera.main.orthographicSize = 6;
            }
            else if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            {
                Camera.main.orthographicSize = 10;
            }            
        }

        screenOrientation = Screen.orientation;
    }

    public void PreparePlayer()
    {
        // Starts in the middle lane at x 50, standing at WALK_HEIGHT.
        cachedTransform.position = new Vector3(50, WALK_HEIGHT, 15);
        playerPosition = PlayerPosition.Middle;
        PlayerDead(false);

        TurnOffBonuses();

        foreach(var character in models)
        {
            character.SetActive(false);
        }

        models[Account.PlayerIndex].SetActive(true);

        // Fetched again because the active model, and so the child Animator found, has just
        // changed.
        playerAnimator = GetComponentInChildren<Animator>();
        
    }

    public void TurnOffBonuses()
    {
        ActivateInvulnerability(false);
        ActivateMagnet(false);
        ActivateRocket(false);
        ActivateHighJump(false);
    }

    void MoveAnimation()
    {
        // The run animation plays only during a run while a 0.3-long ray down hits ground; in the
        // air or when stopped, Speed is 0.
        playerAnimator.SetFloat(hash.Speed,
            gameController.IsGameStarted && Physics.Raycast(cachedTransform.position, cachedTransform.TransformDirection(-Vector3.up), WALK_HEIGHT) ? 1 : 0);
        playerAnimator.speed = gameController.GameTimeScale;
    }

    void PlayerDead(bool value)
    {
        if (value)
        {
            playerAnimator.SetFloat(hash.Speed, 0);
            
            // The death spin to 75° is skipped while a turn tween is still playing.
            if (!playerRotation.enabled)
            {
                playerRotation.animationCurve = deathCurve;
                playerRotation.from = Vector3.zero;
                playerRotation.to = new Vector3(0,75,0);
                playerRotation.ResetToBeginning();
                playerRotation.PlayForward();
            }

            // Only CheckCollision calls this with true, and only when not invulnerable, so
            // listeners get false here; a shielded hit raises the event with true directly.
            if(OnPlayerDead != null) { OnPlayerDead(IsInvulnerable);}
        }
        else
        {
            // Clears any death or turn tilt for a new run.
            playerRotation.enabled = false;
            playerRotation.gameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
        }

        playerAnimator.SetBool(hash.Dead, value);
    }

    void AnimatePlayerTurn(bool isLeft)
    {
        // The animator gets a one-shot turn value (-1 left, +1 right). The 15° yaw tween restarts
        // only after the previous one ends, which matters because MovePlayer calls this every
        // frame while it changes lanes.
        StartCoroutine(Actions.AnimateOnceFloat(playerAnimator, hash.TurnAngle, isLeft ? -1 : 1));
        if (!playerRotation.enabled)
        {
            playerRotation.animationCurve = turnCurve;
            playerRotation.from = Vector3.zero;
            playerRotation.to = new Vector3(0, isLeft ? -15 : 15, 0);
            playerRotation.ResetToBeginning();
            playerRotation.PlayForward();
        }

    }

    void OnSlideDone(SlidePanel.SlideDirection direction)
    {
        if (gameController.IsGameStarted)
        {
            switch (direction)
            {
                case SlidePanel.SlideDirection.Left:
                    // The lane change is refused at the edge lane, or when a 2-long sideways ray
                    // cast from 1 up and 2.1 ahead hits something; a refusal only plays the turn
                    // animation.
                    if (playerPosition != PlayerPosition.Left &&
                        !Physics.Raycast(cachedTransform.position + cachedTransform.forward * 2.1f + cachedTransform.up, cachedTransform.TransformDirection(-Vector3.right), 2f))
                    {
                        playerPosition -= 1;
                        if (OnDodgePerformed != null) { OnDodgePerformed(); }
                    }
                    else
                    {
                        AnimatePlayerTurn(true);
                    }
                    break;
                case SlidePanel.SlideDirection.Right:
                    if (playerPosition != PlayerPosition.Right && 
                        !Physics.Raycast(cachedTransform.position + cachedTransform.forward * 2.1f + cachedTransform.up, cachedTransform.TransformDirection(Vector3.right), 2f))
                    {
                        playerPosition += 1;
                        if (OnDodgePerformed != null) { OnDodgePerformed(); }
                    }
                    else
                    {
                        AnimatePlayerTurn(false);
                    }
                    break;
                case SlidePanel.SlideDirection.Up:
                    // A jump needs ground and no rocket. E.g. with y 0.3 and jumpHeight 2, the
                    // target is 2.3, or 0.3 + 5 = 5.3 with high jump. EndJump first clears any
                    // earlier jump state, and gravity then stays off until EndJump runs again.
                    if (Physics.Raycast(cachedTransform.position, cachedTransform.TransformDirection(-Vector3.up), WALK_HEIGHT) && !IsRocketEnabled())
                    {
                        EndJump();
                        isJumpStarted = true;
                        jumpHeight = cachedTransform.position.y + (IsHighJumpEnabled() ? 2.5f : 1) * gameController.jumpHeight;
                        cachedRigidbody.useGravity = false;
                        StartCoroutine(Actions.AnimateOnce(playerAnimator, hash.Attack));
                        if (OnJumpPerformed != null) { OnJumpPerformed(); }
                        if(IsHighJumpEnabled())
                        {
                            SoundController.Instance().HighJump();
                        }
                    }

                    break;
                case SlidePanel.SlideDirection.Down:
                    // A down swipe in mid-air slams the player down with 3× jumpDownForce, or 5×
                    // with high jump.
                    if (!Physics.Raycast(cachedTransform.position, cachedTransform.TransformDirection(-Vector3.up), WALK_HEIGHT) && !IsRocketEnabled())
                    {
                        EndJump(IsHighJumpEnabled() ? 5 : 3);
                    }

                    break;
                default:
                    break;
            }
            // The swipe sound plays even for refused moves.
            SoundController.Instance().Swipe();
        }
    }

    /// <summary>
    /// Ends a jump or rocket climb: clears jump state, restores gravity and replaces the current
    /// velocity with a downward VelocityChange of jumpDownForce × ratio.
    /// </summary>
    private void EndJump(float ratio = 1)
    {
        isJumpStarted = isJumpDone = false;

        jumpTime = 0;

        cachedRigidbody.useGravity = true;
        cachedRigidbody.velocity = Vector3.zero;
        cachedRigidbody.AddForce(-Vector3.up * gameController.jumpDownForce * ratio, ForceMode.VelocityChange);
    }

    void CheckCollision()
    {
        RaycastHit hitForward;
        // A 0.5-long forward probe at height 1; rocket flight ignores obstacles.
        Physics.Raycast(cachedTransform.position + cachedTransform.up * 1, cachedTransform.TransformDirection(Vector3.forward), out hitForward, 0.5f);
        
        if(hitForward.collider != null && hitForward.collider.tag == "ObstacleCollider" && !IsRocketEnabled())
        {
            SoundController.Instance().Smash();
            // A shielded hit only reports OnPlayerDead(true), with no death pose. Either way
            // protection is removed, so it is spent on the hit.
            if (IsInvulnerable)
            {
                if (OnPlayerDead != null) { OnPlayerDead(IsInvulnerable); }

            }
            else
            {
                PlayerDead(true);
            }

            ActivateInvulnerability(false);

        }
    }

    void MovePlayer()
    {
        // x moves toward the lane's x by sideForce × deltaTime × GameTimeScale per frame, clamped
        // so the side lanes never overshoot.
        float newX = cachedTransform.position.x;

        switch (playerPosition)
        {
            case PlayerPosition.Left:
                if (newX > 47.9f)
                {
                    newX = Mathf.Clamp(newX - gameController.sideForce * Time.deltaTime * gameController.GameTimeScale, 47.9f, float.MaxValue);
                    AnimatePlayerTurn(true);
                }
                break;
            case PlayerPosition.Middle:
                float tempForce = gameController.sideForce * Time.deltaTime * gameController.GameTimeScale;
                // Snaps to 50 when within one frame's step: e.g. step 0.2 (sideForce 10, deltaTime
                // 0.02, scale 1) at x 49.9 gives 50, not 50.1.
                if (Mathf.Abs(50 - newX) <= tempForce)
                {
                    newX = 50;
                }
                else if (newX < 50)
                {
                    newX += tempForce;
                    AnimatePlayerTurn(false);
                }
                else if (newX > 50)
                {
                    newX -= tempForce;
                    AnimatePlayerTurn(true);
                }
                break;
            case PlayerPosition.Right:
                if (newX < 52.1f)
                {
                    newX = Mathf.Clamp(newX + gameController.sideForce * Time.deltaTime * gameController.GameTimeScale, float.MinValue, 52.1f);
                    AnimatePlayerTurn(false);
                }
                break;
            default:
                break;
        }

        float yPos = cachedTransform.position.y;

        // Vertical phases: rise to jumpHeight, hover for gameController.jumpTime scaled seconds
        // (endlessly while a rocket runs), then EndJump hands y back to gravity.
        if (isJumpStarted || IsRocketEnabled())
        {
            if (!isJumpDone)
            {
                // Rocket and high jump climb 1.8× faster. isJumpDone flips once y reaches the
                // target; the next hover frame pins y to jumpHeight.
                yPos += ((IsRocketEnabled() || IsHighJumpEnabled()) ? 1.8f : 1f) * gameController.jumpSpeed * Time.deltaTime * gameController.GameTimeScale;
                isJumpDone = yPos >= jumpHeight;
            }
            else if (jumpTime < gameController.jumpTime || IsRocketEnabled())
            {
                jumpTime += Time.deltaTime * gameController.GameTimeScale;
                yPos = jumpHeight;
            }
            else
            {
                EndJump();                
            }
        }

        // Forward speed is forwardForce per scaled second. Because the transform is written
        // directly, physics moves the player only in y, through gravity and EndJump's push.
        cachedTransform.position = new Vector3(newX, yPos, cachedTransform.position.z + gameController.forwardForce * Time.deltaTime * gameController.GameTimeScale);
    }

    void OnBonusPicked(GameController.Bonus bonus)
    {
        switch (bonus)
        {
            case GameController.Bonus.Magnet:
                ActivateMagnet(true);
                break;
            case GameController.Bonus.Protection:
                ActivateInvulnerability(true);
                break;
            case GameController.Bonus.HighJump:
                ActivateHighJump(true);
                break;
            case GameController.Bonus.Rocket:
                ActivateRocket(true);
                break;
            default:
                break;
        }
    }

    void ActivateMagnet(bool value)
    {
        if (value)
        {
            // Duration is read from Account at pickup; a new pickup restarts the timer rather than
            // adding to it.
            magnetTime = Account.MagnetTime;
        }
        else
        {
            magnetTime = 0;
            if(OnTimerMagnetChanged != null) {  OnTimerMagnetChanged(0);    }
        }
        
        coinsMagnet.SetActive(value);
    }

    void ActivateHighJump(bool value)
    {
        if (value)
        {
            highJumpTime = Account.HighJumpTime;
            // The coin trigger is stretched to 6 tall and centred 3 below, so coins under the
            // raised player are still collected.
            BoxCollider coins = coinsTrigger.GetComponent<BoxCollider>();
            coins.size = new Vector3(0.5f, 6, -1.5f);
            coins.center = new Vector3(0, -3f, -0.3f);
        }
        else
        {
            highJumpTime = 0;
            // The short trigger returns only if the rocket is not still using the tall one;
            // ActivateRocket(false) makes the same check for high jump.
            if (!IsRocketEnabled())
            {
                BoxCollider coins = coinsTrigger.GetComponent<BoxCollider>();
                coins.size = new Vector3(0.5f, 1, 1.5f);
                coins.center = new Vector3(0, -0.5f, -0.3f);
            }
            if(OnTimerHighJumpChanged != null) {  OnTimerHighJumpChanged(0);    }
        }
    }

    void ActivateRocket(bool value)
    {
        rocket.SetActive(value);
        // Checked before rocketTime changes. A fresh rocket with none running first ends any jump,
        // while switching off a rocket that still has time skips EndJump.
        if (!IsRocketEnabled())
        {
            EndJump();  
        }
        if (value)
        {
            SoundController.Instance().PickRocket();
            rocketTime = Account.RocketTime;
            // The target height is absolute: 3.5 × jumpHeight, e.g. 7 when jumpHeight is 2.
            jumpHeight = gameController.jumpHeight * 3.5f;
            cachedRigidbody.useGravity = false;
            BoxCollider coins = coinsTrigger.GetComponent<BoxCollider>();
            coins.size = new Vector3(0.5f, 6, -1.5f);
            coins.center = new Vector3(0, -3f, -0.3f);
        }
        else
        {
            rocketTime = 0;
            isHeadStartActive = false;
            if (!IsHighJumpEnabled())
            {
                BoxCollider coins = coinsTrigger.GetComponent<BoxCollider>();
                coins.size = new Vector3(0.5f, 1, 1.5f);
                coins.center = new Vector3(0, -0.5f, -0.3f);
            }
            // Head-start listeners hear this whenever a rocket ends, head start or not.
            if(OnHeadstartFinished != null) { OnHeadstartFinished(); }
            if(OnTimerRocketChanged != null) { OnTimerRocketChanged(0); }
        }
    }

    public bool IsRocketEnabled()
    {
        return rocketTime > 0;
    }

    public bool IsHighJumpEnabled()
    {
        return highJumpTime > 0;
    }

    public bool IsMagnetEnabled()
    {
        return magnetTime > 0;
    }

    void OnProtectionEnabled()
    {
        ActivateInvulnerability(true);
    }

    void ActivateHeadstart()
    {
        isHeadStartActive = true;
        SoundController.Instance().PickRocket();
        rocket.SetActive(true);
        // The head start reuses the rocket: rocketTime gains 10 s on top of any rocket time left,
        // the climb targets 4.5 × jumpHeight, and isHeadStartActive hides the countdown from
        // OnTimerRocketChanged.
        if (!IsRocketEnabled())
        {
            EndJump();
        }
        rocketTime += 10;
        jumpHeight = gameController.jumpHeight * 4.5f;
        cachedRigidbody.useGravity = false;
    }
}
