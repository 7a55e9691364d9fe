/*
 * Runs a physics dice roll that grants one random reward. Each enable parks the die, kinematic, on
 * its anchor and clears the highlights. The first roll request, from the button, close or Esc,
 * throws the die. Update waits for it to settle, and then ProcessValue reads which face points up
 * to pick and highlight the reward. Requests are ignored while the die moves. The first request
 * after the result closes the screen, and OnDisable then raises OnScreenClosed.
 */
using System;
using System.Collections;
using UnityEngine;

public class DiceScreen : MonoBehaviour {

    /// <summary>
    /// isRolled means the die is in flight and Update is timing it; isRollCompleted means the
    /// reward is granted and the next request closes.
    /// </summary>
    private bool isRolled = false;
    private bool isRollCompleted = false;

    private float time = 0;

    public event Action OnScreenClosed;
    public GameObject dice;
    public GameObject diceAnchor;

    public UITexture[] rewardBgTextures;

    public Texture highlighted;
    public Texture usual;

    public ScaleOnEnable scaleOnEnable;

    void OnEnable()
    {
        MainScreen.Instance().OnEscButton += OnEscButton;
        time = 0;
        isRollCompleted = isRolled = false;
        dice.rigidbody.isKinematic = true;
        dice.transform.position = diceAnchor.transform.position;
        dice.transform.rotation = diceAnchor.transform.rotation;

        foreach (var bgTexture in rewardBgTextures)
        {
            bgTexture.mainTexture = usual;
        }
    }

    void OnDisable()
    {
        if (OnScreenClosed != null) { OnScreenClosed(); }
    }

    bool OnEscButton()
    {
        RollDiceOrClose();

        return false;
    }

    void OnDiceRoll()
    {
        RollDiceOrClose();
    }

    void RollDiceOrClose()
    {
        if (!isRolled && !isRollCompleted)
        {
            isRolled = true;
            SoundController.Instance().RollDice();
            dice.rigidbody.isKinematic = false;
            // The force magnitude is 3000 to 5000. The 0.8–1 Y range tilts the random direction
            // upward.
            var randForce = 1000f * UnityEngine.Random.Range(3f, 5f);
            dice.rigidbody.AddForce(new Vector3(
                UnityEngine.Random.Range(-1f, 1f),
                UnityEngine.Random.Range(0.8f, 1f),
                UnityEngine.Random.Range(-1f, 1f)) * randForce);

            dice.rigidbody.AddTorque(Vector3.forward * 10000);
        }
        else if (isRollCompleted)
        {
            SoundController.Instance().ButtonClick();
            MainScreen.Instance().OnEscButton -= OnEscButton;
            MainScreen.Instance().HideTopScreen();
        }
    }

    void Update()
    {
        if (isRolled)
        {
            // A roll ends after at least 1.5 s, once squared speed falls under 5 (speed about
            // 2.24), or at 5 s even if the die still moves.
            if (time > 1.5)
            {
                if (dice.rigidbody.velocity.sqrMagnitude < 5.0f ||  time > 5.0f)
                {
                    isRolled = false;
                    ProcessValue();
                }
            }
            time += Time.deltaTime;
        }
    }

    void ProcessValue()
    {
        isRollCompleted = true;

        // Each test checks whether one local axis of the die lies within about 26 degrees of world
        // up or down (dot ±0.9). The first match decides the tile and prize.
        if (Vector3.Dot(Vector3.up, dice.transform.up) < -0.9f)
        {
            rewardBgTextures[1].mainTexture = highlighted;
            Account.Coins += 750;
            StartCoroutine(SoundCoins());
        }
        else if (Vector3.Dot(Vector3.up, dice.transform.up) > 0.9f)
        {
            rewardBgTextures[4].mainTexture = highlighted;
            Account.Headstarts += 1;
            SoundController.Instance().PickBonus();
        }
        else if (Vector3.Dot(Vector3.up, dice.transform.right) < -0.9f)
        {
            rewardBgTextures[3].mainTexture = highlighted;
            Account.Coins += 1250;
            StartCoroutine(SoundCoins());
        }
        else if (Vector3.Dot(Vector3.up, dice.transform.right) > 0.9f)
        {
            rewardBgTextures[5].mainTexture = highlighted;
            Account.Hearts += 1;
            SoundController.Instance().PickBonus();
        }
        else if (Vector3.Dot(Vector3.up, dice.transform.forward) < -0.9f)
        {
            rewardBgTextures[0].mainTexture = highlighted;
            Account.Coins += 500;
            StartCoroutine(SoundCoins());
        }
        else
        {
            // Any other pose lands here, including local forward pointing up or a die still tilted
            // at the 5 s timeout: tile 2 and 1000 coins.
            rewardBgTextures[2].mainTexture = highlighted;
            Account.Coins += 1000;
            StartCoroutine(SoundCoins());
        }
    }

    void OnClosePressed()
    {
        RollDiceOrClose();
    }

    /// <summary>
    /// Seven coin sounds 0.15 s apart, about one second in all.
    /// </summary>
    IEnumerator SoundCoins()
    {
        SoundController.Instance().PlayPickCoin(false);
        yield return new WaitForSeconds(0.15f);
        SoundController.Instance().PlayPickCoin(false);
        yield return new WaitForSeconds(0.15f);
        SoundController.Instance().PlayPickCoin(false);
        yield return new WaitForSeconds(0.15f);

        SoundController.Instance().PlayPickCoin(false);
        yield return new WaitForSeconds(0.15f);
        SoundController.Instance().PlayPickCoin(false);
        yield return new WaitForSeconds(0.15f);
        SoundController.Instance().PlayPickCoin(false);
        yield return new WaitForSeconds(0.15f);
        SoundController.Instance().PlayPickCoin(false);
        yield return new WaitForSeconds(0.15f);
    }
}
