/*
 * Shows the offer to continue a lost run for ContinuesInRow hearts and keeps the price label in
 * step with the heart balance while open. Paying hearts or earning a rewarded ad both go through
 * ContinueGame, which raises OnOkPressed and swaps to the transition screen. Too few hearts opens
 * a dialog that leads to the premium shop. Any other way the screen goes away, including plain
 * disabling, reports OnClosePressed once.
 */
using System;
using UnityEngine;

public class ContinueScreen : MonoBehaviour {

    #region Events
    public event Action OnOkPressed;
    public event Action OnClosePressed;
    #endregion

    [SerializeField] private UILabel priceLabel;

    private GameController gameController;

    /// <summary>
    /// Set by ContinueGame and ClosePressed so that the OnDisable caused by hiding the screen does
    /// not report a second close; cleared on every enable.
    /// </summary>
    bool isClosed = false;

    void Start()
    {
        Account.OnHeartsChanged += UpdatePriceLabel;
    }

    void OnDestroy()
    {
        Account.OnHeartsChanged -= UpdatePriceLabel;
    }

    void OnEnable()
    {
        if (gameController == null)
        {
            // Looked up here rather than in Start because OnEnable runs before Start, and
            // UpdatePriceLabel below needs it.
            gameController = GameObject.FindWithTag("GameController").GetComponent<GameController>();
        }
        isClosed = false;
        UpdatePriceLabel();
    }

    /// <summary>
    /// The int parameter lets this serve as the OnHeartsChanged handler; its value is ignored. The
    /// label reads cost(balance), e.g. 2(5).
    /// </summary>
    private void UpdatePriceLabel(int i = 0)
    {
        priceLabel.text = string.Format("{0}({1})", gameController.ContinuesInRow.ToString(), Account.Hearts); 
    }

    void OnDisable()
    {
        ClosePressed();        
    }

    private void ClosePressed()
    {
        if (!isClosed)
        {
            isClosed = true;
            MainScreen.Instance().HideTopScreen();
            if (OnClosePressed != null) { OnClosePressed(); }
        }
    }

    private void OkPressed()
    {
        // E.g. with 5 hearts and ContinuesInRow 2, 2 are spent, leaving 3; with 1 heart nothing is
        // spent.
        if (Account.Hearts >= gameController.ContinuesInRow)
        {
            Account.Hearts -= gameController.ContinuesInRow;
            ContinueGame();
        }
        else
        {
            ShowBuyHeartsScreen();
        }
    }

    private void ContinueGame()
    {
        isClosed = true;
        if (OnOkPressed != null) { OnOkPressed(); }
        FlurryController.Instance().LogReviveButtonPressed(gameController.ContinuesInRow);
        MainScreen.Instance().HideTopScreen();
        MainScreen.Instance().ShowTransitionScreen();
    }

    private void OkAdsPressed()
    {
        // One handler however often the button is pressed before the reward arrives.
        UnityAdsController.Instance().OnAdLiveEarned -= AdLiveEarned;
        UnityAdsController.Instance().OnAdLiveEarned += AdLiveEarned;
        UnityAdsController.Instance().ShowLiveRewardedVideo();
    }

    private void AdLiveEarned()
    {
        UnityAdsController.Instance().OnAdLiveEarned -= AdLiveEarned;
        StartCoroutine(Actions.DelayCall(delegate
        {
            ContinueGame();
        }, 0f));
    }

    private void ShowBuyHeartsScreen()
    {
        var dialogScreen = MainScreen.Instance().GetDialogScreen();
        dialogScreen.OnOkPressed += BuyHeartsOnOkPressed;
        dialogScreen.OnClosePressed += BuyHeartsClosed;
        dialogScreen.SetText(I18n.GetString("ui.shop.not_enough_hearts"));
        MainScreen.Instance().SetActiveScreen(dialogScreen.gameObject, false);
    }

    void BuyHeartsClosed()
    {
        MainScreen.Instance().HideTopScreen();
    }

    void BuyHeartsOnOkPressed()
    {
        MainScreen.Instance().HideTopScreen();
        MainScreen.Instance().ShowShopPremiumTab();
    }
}
