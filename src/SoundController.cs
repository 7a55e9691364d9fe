using UnityEngine;

/// <summary>Plays each of the game's sounds through one AudioSource.</summary>
public class SoundController : MonoBehaviour {

    public AudioSource audioSource;
    public AudioClip buttonClick, rollDice, pickBonus, pickCoin, highJump, swipe, smash, endBonus, pickRocket;

    private static SoundController instance;

    private float coinPitch = 1;
    private float lastCoinTime = float.MinValue;

    public static SoundController Instance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    public void ButtonClick() { Play(buttonClick); }
    public void RollDice() { Play(rollDice); }
    public void PickBonus() { Play(pickBonus); }
    public void HighJump() { Play(highJump); }
    public void Swipe() { Play(swipe); }
    public void Smash() { Play(smash); }
    public void EndBonus() { Play(endBonus); }
    public void PickRocket() { Play(pickRocket); }

    /// <summary>With canPitch, each coin picked within half a second of the last one sounds a step higher.</summary>
    public void PlayPickCoin(bool canPitch)
    {
        coinPitch = canPitch && Time.time - lastCoinTime <= 0.5f ? coinPitch + 0.05f : 1;
        lastCoinTime = Time.time;
        Play(pickCoin, coinPitch);
    }

    private void Play(AudioClip clip, float pitch = 1)
    {
        audioSource.pitch = pitch;
        audioSource.PlayOneShot(clip);
    }
}
