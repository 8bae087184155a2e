/*
 * Shows a purchase confirmation for one game unit and reports the user's choice through the
 * onDismiss delegate. show picks one of two dialogs: the premium dialog, priced against the shared
 * cash balance, or the normal dialog, priced against the player's money. It sets canBuy from that
 * comparison and styles the dialog for the affordable or unaffordable case. The tap handlers then
 * read canBuy to turn a button index into a result code, so show must run before any tap is
 * handled.
 */
using UnityEngine;

public class BuyPanel : MonoBehaviour {
    /// <summary>
    /// Result codes passed here: 1 means confirmed and affordable, 0 means declined or
    /// unaffordable, and 2 comes from the premium dialog's second button.
    /// </summary>
    public delegate void OnDismiss(int result);

    public OnDismiss onDismiss;

    public Dialog normalItemDialog;
    public Dialog premiumItemDialog;
    public Dialog messageDialog;

    protected GameUnit gameUnit;
    /// <summary>
    /// Written only by show; both tap handlers read it to choose between result 1 and result 0.
    /// </summary>
    protected bool canBuy;
   
    public void Start() {
        // Both dialogs report taps by button index to the handlers below.
        premiumItemDialog.onDialogButtonTapped += onPremiumItemDialogTapped;
        normalItemDialog.onDialogButtonTapped += onNormalItemDialogTapped;
    }
    public void OnDestroy() {

    }
    public void show(Player player, GameUnit gameUnit) {
        this.gameUnit = gameUnit;
        // Premium units are checked against GlobalStatus cash and other units against player
        // money. Example: cash 50 and price 80 gives canBuy false, a red title and a hidden yes
        // button.
        if (gameUnit.definition.premium)   {
            premiumItemDialog.showDialog(string.Empty + GlobalStatus.sharedInstance.cash, string.Empty + gameUnit.definition.price);
            if (GlobalStatus.sharedInstance.cash < gameUnit.definition.price) {
                canBuy = false;
                premiumItemDialog.title.color = Color.red;
                premiumItemDialog.title.Commit();

                tk2dTextMesh text = premiumItemDialog.otherMessages[0];
                text.text = "Not enough gold piece";
                text.color = Color.red;
                text.Commit();

                premiumItemDialog.yesButton.gameObject.SetActiveRecursively(false);                
            } else {
                canBuy = true;
                premiumItemDialog.title.color = Color.white;
                premiumItemDialog.title.Commit();

                tk2dTextMesh text = premiumItemDialog.otherMessages[0];
                text.text = "Confirm?";
                text.color = Color.white;
                text.Commit();

                premiumItemDialog.otherButtons[0].gameObject.SetActiveRecursively(false);
            }
        } else {
            normalItemDialog.showDialog(string.Empty + player.money, string.Empty + gameUnit.definition.price);
            if (player.money < gameUnit.definition.price) {
                canBuy = false;
                normalItemDialog.title.color = Color.red;
                normalItemDialog.title.Commit();

                tk2dTextMesh text = normalItemDialog.otherMessages[0];
                text.text = "Not enough stone coin";
                text.color = Color.red;
                text.Commit();

                // An unaffordable normal item hides both the extra button and the no button.
                normalItemDialog.otherButtons[0].gameObject.SetActiveRecursively(false);
                normalItemDialog.hideNoButton();
            } else {
                canBuy = true;
                normalItemDialog.title.color = Color.white;
                normalItemDialog.title.Commit();

                tk2dTextMesh text = normalItemDialog.otherMessages[0];
                text.text = "Confirm?";
                text.color = Color.white;
                text.Commit();

                normalItemDialog.otherButtons[0].gameObject.SetActiveRecursively(false);
            }
        }
    }
    protected void onNormalItemDialogTapped(Dialog sender, int index) {
        // Index 1 plays the purchase sound only when the unit is affordable, but onDismiss fires
        // either way, with 1 only when canBuy is true.
        if (index == 1) {
            if (canBuy) {
                Utility.playOneShot("Purchase_Equip");
            }
            if (onDismiss != null) {
                onDismiss(canBuy ? 1 : 0);
            }
        } else if (index == 2) {
            if (onDismiss != null) {
                onDismiss(0);
            }
        } else {
            if (onDismiss != null) {
                onDismiss(0);
            }
        }
    }
    protected void onPremiumItemDialogTapped(Dialog sender, int index) {
        if (index == 1) {
            if (canBuy) {
                Utility.playOneShot("Purchase_Equip");
            }
            if (onDismiss != null) {
                onDismiss(canBuy ? 1 : 0);
            }
        } else if (index == 2) {//Get Cash
            onDismiss(2);
        } else {
            if (onDismiss != null) {
                onDismiss(0);
            }
        }
    }
	
}
