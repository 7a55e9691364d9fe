using System;
using UnityEngine;

/// <summary>
/// Collects the coins and bonuses that the player's trigger box touches.
/// </summary>
public class CoinsTrigger : MonoBehaviour {

    public event Action<GameController.Bonus> OnBonusPicked;

    void OnTriggerEnter(Collider other)
    {
        GameController.Bonus bonus;
        if (other.tag == "Coin")
        {
            Account.Coins += 1;
            SoundController.Instance().PlayPickCoin(other.transform.parent.GetComponent<CoinRotate>().canSoundPitch);
            other.gameObject.SetActive(false);
        }
        else if (Enum.TryParse(other.tag, out bonus))
        {
            other.gameObject.SetActive(false);
            if (OnBonusPicked != null) { OnBonusPicked(bonus); }
        }
    }
}
