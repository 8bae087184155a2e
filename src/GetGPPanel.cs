/*
 * Runs an in-app purchase panel as a lazily created singleton built on a Dialog. Extra buttons buy
 * the matching productId, the button after them opens Tapjoy offers, and any other button ends the
 * panel through onFinish. While a purchase runs, the dialog buttons are disabled, and a loading
 * object plus a full-screen hit-test object block other taps. PurchaseManager callbacks credit
 * either GlobalStatus cash or the current player's money, then show a message dialog; dismissing
 * it re-enables the UI.
 */
using UnityEngine;

public class GetGPPanel : MonoBehaviour {
	public delegate void OnFinish();
	public static OnFinish onFinish;
	
	public delegate void OnPurchased();
	public static OnPurchased onPurchased;
	
	protected static GetGPPanel _sharedInstance;
	public Dialog dialog;
	public Dialog messageDialog;
	protected int choiceId;
	protected GameObject loading;
	/// <summary>
	/// Added to the gesture recognizer while loading, where it claims every tap on screen.
	/// </summary>
	protected HitTestObject separateHTO = new HTOAll();
	
	/// <summary>
	/// Parallel arrays indexed by choiceId: whether a product credits GlobalStatus cash rather than
	/// player money, the amount credited, and the store id to buy.
	/// </summary>
	public bool[] productIsGP;
	public int[] productCashValues;
	public int[] productId;
	
    public static GetGPPanel sharedInstance {
        get {
            if(_sharedInstance == null) {
                _sharedInstance = ((GameObject)GameObject.Instantiate(LocalResources.sharedInstance.load("GetGPPanel"))).GetComponent<GetGPPanel>();
            }
			// The name is set on every access, not only when the instance is created.
			_sharedInstance.name = "GetGPPanel";
            return _sharedInstance;
        }
    }
	
	public void Awake() {
        // Keeps the dialog open when a product button is tapped, so those taps report immediately
        // instead of closing it.
        dialog.closeOnOtherButtonTapped = false;
		
		PurchaseManager.OnPurchaseSuccessProduct += OnPurchaseSuccessProduct;
        PurchaseManager.OnPurchaseFinish += OnPurchaseFinish;
        PurchaseManager.OnPurchaseFail += OnPurchaseFail;
	}
	
	public void OnDestroy() {
        PurchaseManager.OnPurchaseSuccessProduct -= OnPurchaseSuccessProduct;
        PurchaseManager.OnPurchaseFinish -= OnPurchaseFinish;
        PurchaseManager.OnPurchaseFail -= OnPurchaseFail;
	}
	
    public void setUIEnabled(bool isEnabled) {
        dialog.setUIEnable(isEnabled);
        setLoading(!isEnabled);
    }
	
	public static void Show () {
		sharedInstance.show();
	}
	
	public void show() {
		dialog.disableOnStart = false;
		dialog.showDialog(null, null);
		dialog.hideNoButton();
		// Subscribed on each show and removed only when a non-product button ends the panel.
		dialog.onDialogButtonTapped += onDialogButtonTapped;
	}
	
	protected void setLoading(bool isShow) {
        if (isShow) {
            if (loading == null) {
                loading = (GameObject)GameObject.Instantiate(Resources.Load("Loading"));
            }
            loading.SetActiveRecursively(true);
            DefaultUIGestureRecognizer.sharedInstance.addHitTestObject(separateHTO);
        }
        else {
            loading.SetActiveRecursively(false);
            DefaultUIGestureRecognizer.sharedInstance.removeHitTestObject(separateHTO);
        }
    }

	public void onDialogButtonTapped(Dialog sender, int index) {
		// Example with three products: indices 2, 3 and 4 buy productId[0], [1] and [2], index 5
		// opens offers, and 0 or 1 end the panel.
		if(index >= 2 && index < 2+productId.Length) {
	        setUIEnabled(false);
	        this.choiceId = index - 2;
	        
	        PurchaseManager.PurchaseInAppProduct(productId[choiceId]);
		}
		else if(index == 2+productId.Length) {
			PurchaseManager.DisplayTapjoyOffers();
		}
		else {
			dialog.onDialogButtonTapped -= onDialogButtonTapped;
			if(onFinish != null) {
				onFinish();
			}
		}
	}
	
	protected void OnPurchaseSuccessProduct() {
		// choiceId still holds the product chosen in onDialogButtonTapped.
		if(productIsGP[choiceId]) {
	        GlobalStatus.sharedInstance.cash += productCashValues[choiceId];
	        GlobalStatus.Save();
		}
		else {
        	SharedData.currentPlayer.money += productCashValues[choiceId];
			SharedData.savePlayer(SharedData.currentPlayer);
		}
		
		if(onPurchased != null) {
			onPurchased();
		}
		
        messageDialog.onDialogButtonTapped += onMessageDialogTapped;
        messageDialog.showDialog("Success", "Purchase completed");
        messageDialog.hideNoButton();
    }
	
	protected void OnPurchaseFinish() {
        setUIEnabled(true);
	}

    protected void OnPurchaseFail() {
        messageDialog.onDialogButtonTapped += onMessageDialogTapped;
        messageDialog.showDialog("Error", "Connection fail");
        messageDialog.hideNoButton();
    }

    /// <summary>
    /// Unsubscribes itself, so it handles only the message dialog it was added for.
    /// </summary>
    protected void onMessageDialogTapped(Dialog sender, int index) {
        messageDialog.onDialogButtonTapped -= onMessageDialogTapped;
        setUIEnabled(true);
    }
}
