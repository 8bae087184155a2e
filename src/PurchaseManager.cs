/*
 * Wraps in-app purchases and Tapjoy point collection behind one persistent instance that static
 * callers reach through _Instance. A purchase goes from PurchaseInAppProduct through
 * purchaseStart, which resets the retry count, to purchaseProduct, which buys the id at that index
 * in CurrentPlatformSetting.productIds. StoreKit and Android billing callbacks feed shared
 * handlers that match the returned id, retry failures per platform and raise the static events.
 * Tapjoy points are polled on a repeating timer, turned into coins at pointToCoinsRatio, reported
 * through OnTapjoySuccessGetPoint and then spent. In debug builds both static entry points skip
 * the stores and raise the success events directly.
 */
using System;
using UnityEngine;


public class PurchaseManager : MonoBehaviour {
	
	public delegate void EmptyDelegate();
	public delegate void StringDelegate(string result);
	public delegate void IntDelegate(int result);
	
	
	public static event EmptyDelegate OnPurchaseLoading;
	public static event EmptyDelegate OnPurchaseFinish;
	public static event EmptyDelegate OnPurchaseFail;
	public static event EmptyDelegate OnPurchaseSuccessProduct;

	public static event IntDelegate OnTapjoySuccessGetPoint;
	
	public event StringDelegate purchaseReturn;
	
	/// <summary>
	/// Re-purchases allowed after a failure on AndroidGoogle; at 0 the first failure there is
	/// reported at once.
	/// </summary>
	int androidRetryConncetTimes = 0;
	
	/// <summary>
	/// Retry limit for iOS and iOS_US; other unlisted platforms use 1.
	/// </summary>
	int iOSRetryConnectTimes = 3;
	
	public int pointToCoinsRatio = 1;
	
	/// <summary>
	/// Only purchaseStart resets this, so retries made through purchaseProduct keep counting toward
	/// the limit.
	/// </summary>
	int _retryInAppCount = 0;
	
	int _storeKitTimeOutCount = 0;
	public static float storeKitTimeLimit = 5f;
	public static float storeKitTimeOutCountMax = 3f;
	
	/// <summary>
	/// Kept so that retries and timeouts re-request the same product.
	/// </summary>
	int _currentProductIndex = 0;
	
	
	bool _isInit = false;
	
	void Awake(){
		// The count includes this instance; a duplicate is destroyed immediately, so it never
		// replaces _Instance or subscribes a second time.
		if (FindObjectsOfType(typeof(PurchaseManager)).Length > 1)
		{
			Debug.LogWarning("More than 1 PurchaseManager Manager");
			DestroyImmediate(this.gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
		
		_Instance = this;
		
		if(!_isInit){
			initStoreKit();
			initTapJoy();
			
			_isInit = true;
		}
		
		
	}
	
	#region StoreKit Callbakc Method
		
	void initStoreKit() {
		// Listen for all store kit events
		StoreKitManager.purchaseSuccessful += purchaseSuccessful;
		StoreKitManager.purchaseFailed += purchaseFailed;
		StoreKitManager.purchaseCancelled += purchaseCancelled;
	
		IABAndroidManager.purchaseSucceededEvent += purchaseSuccessful_android;
		IABAndroidManager.purchaseFailedEvent += purchaseFailed_android;
		IABAndroidManager.purchaseCancelledEvent += purchaseCancelled_android;
	}
	
	void removeStoreKitListener(){
		
		StoreKitManager.purchaseSuccessful -= purchaseSuccessful;
		StoreKitManager.purchaseFailed -= purchaseFailed;
		StoreKitManager.purchaseCancelled -= purchaseCancelled;
		
		IABAndroidManager.purchaseSucceededEvent -= purchaseSuccessful_android;
		IABAndroidManager.purchaseFailedEvent -= purchaseFailed_android;
		IABAndroidManager.purchaseCancelledEvent -= purchaseCancelled_android;
	}
	
	/// <summary>
	/// Android passes only the id, so the receipt is empty and the quantity is 1.
	/// </summary>
	void purchaseSuccessful_android(string productIdentifier){
		purchaseSuccessful(productIdentifier,string.Empty,1);
	}
	void purchaseFailed_android(string msg){
		purchaseFailed(msg);
	}
	
	/// <summary>
	/// The product id is dropped, and the shared handler receives an empty error string.
	/// </summary>
	void purchaseCancelled_android(string productID){
		purchaseCancelled(string.Empty);
	}
	
	void purchaseSuccessful(string productIdentifier, string receipt, int quantity)
	{
		
		// Cancels any pending timeout retry, so a late storeKitTimeOut cannot request the product
		// again after it has succeeded.
		CancelInvoke("storeKitTimeOut");
	
		int productIndex = -1;
		// Maps the returned id back to its index; an id not in productIds is logged and raises no
		// events.
		for (int i =0; i<CurrentPlatformSetting.productIds.Length; i++) {
			if(CurrentPlatformSetting.productIds[i] == productIdentifier){
				Debug.Log(CurrentPlatformSetting.productIds[i]);
				productIndex = i;
				break;
			}
		}
		
		if(productIndex == -1){
			Debug.Log("Wrong product ID recieved: " + productIdentifier);
			return;
		}
		
		if(OnPurchaseSuccessProduct != null){
			OnPurchaseSuccessProduct();
		}
		
		if(purchaseReturn != null){
			purchaseReturn("purchaseSuccessful");
		}
		
		FlurryController.LogEvent("In App Purchase - Buy product " + productIndex);
		Debug.Log("purchaseSuccessful: " + productIndex);
	}
	
	void purchaseFailed(string error)
	{
		
		// Example on iOS: the first three failures each retry and raise the count to 1, 2 and 3,
		// and the fourth failure is reported.
		int retryCounter = 1;
		
		if(CurrentPlatformSetting.getCurrentPlatform() == Platform.iOS || CurrentPlatformSetting.getCurrentPlatform() == Platform.iOS_US){
			retryCounter = iOSRetryConnectTimes;
		}else if(CurrentPlatformSetting.getCurrentPlatform() == Platform.AndroidGoogle){
			retryCounter = androidRetryConncetTimes;
		}
		
		if(_retryInAppCount < retryCounter){
			_retryInAppCount ++;
			// If canMakePayments is false, this retry only logs a warning, apart from the
			// OnPurchaseFail that canMakePayments itself raises on Android.
			purchaseProduct(_currentProductIndex);
			
			return;
		}
		
		
		CancelInvoke("storeKitTimeOut");
		
		if(purchaseReturn != null) purchaseReturn(error);
	
		if(OnPurchaseFail != null) OnPurchaseFail();
		
		FlurryController.LogEvent("In App Purchase - Fail in App Purchase");
		Debug.Log("purchaseFailed: " + error);
		
	}
	
	/// <summary>
	/// A cancellation never retries and raises OnPurchaseFinish rather than OnPurchaseFail.
	/// </summary>
	void purchaseCancelled(string error){
		
		
		CancelInvoke("storeKitTimeOut");
		
		Debug.Log("purchase cancel error " + error);
		
		if(purchaseReturn != null) purchaseReturn(error);
		
		if(OnPurchaseFinish != null) OnPurchaseFinish();
		
		FlurryController.LogEvent("In App Purchase - Exit in App Purchase");
		Debug.Log("purchaseFailed: " + error);
	}
	
	#endregion
	
	
	#region IAP Controll
	
	/// <summary>
	/// With a maximum of 3, the first two calls request the product again and the third hands off
	/// to purchaseFailed, which may still retry.
	/// </summary>
	void storeKitTimeOut(){
		_storeKitTimeOutCount ++;
		if(_storeKitTimeOutCount >= storeKitTimeOutCountMax){
			purchaseFailed("In-app purchase time out");
			return;
		}
		
		Debug.Log("Purchase attempt " + _storeKitTimeOutCount);
		StoreKitController.purchaseProduct(CurrentPlatformSetting.productIds[_currentProductIndex], 1);
	}
	
	public bool canMakePayments(){
		// Refreshes the StoreKitController flags before reading them; on Android a false result
		// also raises OnPurchaseFail.
		StoreKitController.canMakePayments();
		
		if(Application.platform == RuntimePlatform.Android){
			if(!StoreKitController.AndroidCanMakePayments && OnPurchaseFail != null)OnPurchaseFail();
			
			Debug.Log ("check can make payments " + StoreKitController.AndroidCanMakePayments);
			return StoreKitController.AndroidCanMakePayments;
		}
		
		return StoreKitController.CanMakePayments;
	}
	
	
	public void purchaseStart(){
		_retryInAppCount = 0;
	}
	
	public void purchaseProduct (int index) {
		if(canMakePayments()){
			_storeKitTimeOutCount = 0;
			_currentProductIndex = index;
			Debug.Log(CurrentPlatformSetting.productIds[index]);
			StoreKitController.purchaseProduct(CurrentPlatformSetting.productIds[index], 1);
			// Clears any timeout left over from an earlier attempt.
			CancelInvoke("storeKitTimeOut");
			
			if(OnPurchaseLoading != null) OnPurchaseLoading();
			
			FlurryController.LogEvent("In App Purchase - Enter in App Purchase");
			Debug.Log("Purchase attempt " + _storeKitTimeOutCount);
			
		}else{
			
			Debug.LogWarning("Can Make Payment: false");
			
		}
	}
	
	/// <summary>
	/// Debug builds report success without a store call or a product index check.
	/// </summary>
	public static void PurchaseInAppProduct(int index){
		if(Debug.isDebugBuild){
			if(OnPurchaseSuccessProduct != null) OnPurchaseSuccessProduct();
		}else{
			_Instance.purchaseStart();
			_Instance.purchaseProduct(index);
		}
	}
	
	
	#endregion
	
	#region Tapjoy
	
	public void initTapJoy(){
		TapjoyAndroidManager.getUpdatePointsEvent += tapPointsReceived_android;
		TapjoyAndroidManager.getUpdatePointsFailedEvent += receiveTapPointsFailed_android;
        
		// The first poll comes 5 seconds after initTapJoy, then one every 10 seconds.
		InvokeRepeating("checkTapjoyPoint", 5f ,10f);
		
	}


	
	
	public static void SetTapPointChecking(bool isCheck){
		if(_Instance != null){
			_Instance.setTapPointChecking(isCheck);
		}
	}
	
	/// <summary>
	/// Starts true to match the poll begun in initTapJoy; setTapPointChecking compares against it,
	/// so repeated calls with the same value don't stack timers.
	/// </summary>
	protected bool isCheckingTapPoint = true;
	
	public void setTapPointChecking(bool isCheck){
		
		if(isCheckingTapPoint == isCheck) return;
		
		isCheckingTapPoint = isCheck;
		
		if(isCheck){
			InvokeRepeating("checkTapjoyPoint", 5f ,10f);
		}else{
			CancelInvoke("checkTapjoyPoint");
		}
	}
	
	public void removeTapjoyListener(){
		TapjoyAndroidManager.getUpdatePointsEvent -= tapPointsReceived_android;
		TapjoyAndroidManager.getUpdatePointsFailedEvent -= receiveTapPointsFailed_android;
	}

	
	public static void DisplayTapjoyOffers(){
		if(Debug.isDebugBuild){
			// Debug builds grant a fixed 100 points with no Tapjoy call.
			if(OnTapjoySuccessGetPoint != null) OnTapjoySuccessGetPoint(100);
		}else{
			_Instance.showTapjoyOffers();
		}
	}
	
	public void showTapjoyOffers(){
		TapjoyController.showOffers();
		FlurryController.LogEvent("TapJoy - Enter TapJoy Downlaod Page");
	}
	
	private void checkTapjoyPoint(){
		TapjoyController.getTapPoints();
	}
	
	//Specific Action Complete
	public static void completeTapjoyAction(string actionID){
		Debug.Log("completeTapjoyAction: " + actionID);
		TapjoyController.actionComplete(actionID);
	}
	
	private void tapPointsReceived(int count){
		Debug.Log("tapPointsReceived: "+count);
		// Zero or negative counts are ignored, so nothing is added or spent.
		if(count > 0){
			resovleTapjoy(count);
		}
		
	}
	
	private void receiveTapPointsFailed(){
		Debug.LogWarning("receiveTapPointsFailed");
	}
	
	private void tapPointsReceived_android(int count){
		tapPointsReceived(count);
	}
	
	private void receiveTapPointsFailed_android(string error){
		Debug.Log("recieve Tapjoy android");
		receiveTapPointsFailed();
	}
	
	
	
	
	
	/// <summary>
	/// With pointToCoinsRatio 1, 30 points add 30 coins and then spend the same 30 points.
	/// </summary>
	private void resovleTapjoy(int tapjoyPoint){
		
		addCoins(tapjoyPoint * pointToCoinsRatio);
		
		TapjoyController.spendTapPoints(tapjoyPoint);
		
	}
	
	//After Get Coin From Tappoint, How to give coin to player
	public void addCoins(int amount){	
		Debug.Log("addCoins: " + amount);
		if(OnTapjoySuccessGetPoint != null){
			OnTapjoySuccessGetPoint(amount);
		}
		
		FlurryController.LogEvent("TapJoy - Success TapJoy Downlaod");
	}
	
	#endregion
	
	/// <summary>
	/// Undoes the subscriptions made in initStoreKit and initTapJoy.
	/// </summary>
	void endListener(){
		removeStoreKitListener();
		removeTapjoyListener();
	}
	
	/// <summary>
	/// Set in Awake by the surviving instance; SetTapPointChecking does nothing while it is null.
	/// </summary>
	private static PurchaseManager _Instance;
	
}
