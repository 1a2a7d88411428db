/*
 * Drives the purchase menu and the feedback popup, and turns a completed Unity IAP product into
 * in-game currency. A completed purchase is matched by product id: the gems or crowns are added
 * through the UI manager, the save is written, and positive feedback plus a reward animation are
 * shown. Unlisted ids and a null product get negative feedback instead.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using TMPro;

public class Purchase : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start rather than Awake, so code running in other scripts' Awake cannot count on
    /// it being set.
    /// </summary>
    public static Purchase instance;

    public GameObject purchaseMenuUI;
    public GameObject feedbackUI;
    public GameObject feedbackUIPositive;
    public GameObject feedbackUINegative;
    public TextMeshProUGUI feedbackText;

    private void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // A duplicate removes only this component, not its GameObject, and still hides the
            // feedback popup below.
            Destroy(this);
        }

        feedbackUI.SetActive(false);
    }

    public void ShowMenu(int tabIndex = 0)
    {
        purchaseMenuUI.SetActive(true);
    }
    public void HideMenu()
    {
        purchaseMenuUI.SetActive(false);
    }
    /// <summary>
    /// Exactly one of the positive and negative panels is active after this call, so the popup
    /// shows a single style at a time.
    /// </summary>
    public void ShowFeedback(string feedback, bool positive = true)
    {
        feedbackText.text = feedback;
        if (positive)
        {
            feedbackUIPositive.SetActive(true);
            feedbackUINegative.SetActive(false);
        }
        else
        {
            feedbackUIPositive.SetActive(false);
            feedbackUINegative.SetActive(true);
        }
        feedbackUI.SetActive(true);
    }
    public void HideFeedback()
    {
        feedbackUI.SetActive(false);
    }

    /// <summary>
    /// A null product is treated as a cancelled purchase. Each listed id adds its amount, then
    /// saves before any UI is shown, so the grant reaches the local file and, through SavePlayer,
    /// the cloud copy. Gems packs 1 to 4 give 1,500, 10,000, 60,000 and 90,000; crowns packs give
    /// 15, 50, 150 and 200.
    /// </summary>
    public void OPurshaseCompleted(Product product)
    {
        if (product != null)
        {
            switch (product.definition.id)
            {
                case "gems.pack1":
                    UIManger.instance.AddGem(1500);
                    SaveSystem.instance.SavePlayer();
                    ShowFeedback("You have successfully purchased 1,500 Gems");
                    UIManger.instance.ShowReward(ResourceType.Gems, 1500);
                    break;
                case "crowns.pack1":
                    UIManger.instance.AddCrown(15);
                    SaveSystem.instance.SavePlayer();
                    ShowFeedback("You have successfully purchased 15 Crowns");
                    UIManger.instance.ShowReward(ResourceType.Crowns, 15);
                    break;

                case "gems.pack2":
                    UIManger.instance.AddGem(10000);
                    SaveSystem.instance.SavePlayer();
                    ShowFeedback("You have successfully purchased 10,000 Gems");
                    UIManger.instance.ShowReward(ResourceType.Gems, 10000);
                    break;
                case "crowns.pack2":
                    UIManger.instance.AddCrown(50);
                    SaveSystem.instance.SavePlayer();
                    ShowFeedback("You have successfully purchased 50 Crowns");
                    UIManger.instance.ShowReward(ResourceType.Crowns, 50);
                    break;

                case "gems.pack3":
                    UIManger.instance.AddGem(60000);
                    SaveSystem.instance.SavePlayer();
                    ShowFeedback("You have successfully purchased 60,000 Gems");
                    UIManger.instance.ShowReward(ResourceType.Gems, 60000);
                    break;
                case "crowns.pack3":
                    UIManger.instance.AddCrown(150);
                    SaveSystem.instance.SavePlayer();
                    ShowFeedback("You have successfully purchased 150 Crowns");
                    UIManger.instance.ShowReward(ResourceType.Crowns, 150);
                    break;

                case "gems.pack4":
                    UIManger.instance.AddGem(90000);
                    SaveSystem.instance.SavePlayer();
                    ShowFeedback("You have successfully purchased 90,000 Gems");
                    UIManger.instance.ShowReward(ResourceType.Gems, 90000);
                    break;
                case "crowns.pack4":
                    UIManger.instance.AddCrown(200);
                    SaveSystem.instance.SavePlayer();
                    ShowFeedback("You have successfully purchased 200 Crowns");
                    UIManger.instance.ShowReward(ResourceType.Crowns, 200);
                    break;

                // Ids not listed above grant nothing and show negative feedback.
                default:
                    ShowFeedback("Sorry this product is not defined", false);
                    break;
            }
        }
        else
        {
            ShowFeedback("Purshase Canceled!", false);
        }
    }
}
