/*
 * Drives the gold-piece panels, in-app purchases, offer-wall points, banners and analytics through
 * a scripted host, and checks the results through the call logs kept on the controller classes.
 * Each test resets and boots the game with Play, advances simulated time with Host.Run, taps
 * buttons, and reads StoreKitController.calls, FlurryController.calls and TapjoyController.calls
 * as the record of what reached the plugins. Hooks such as testMakePurchaseSucceed,
 * testCancelPurchase and testGivePoints deliver the store and offer-wall callbacks at a chosen
 * moment. Static events like onFinish and onPurchased are counted by local lambdas added inside
 * each test.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class GoldTests
{
	/// <summary>
	/// Resets and boots the game, runs two simulated seconds for boot, shows one panel and runs one
	/// more second so it is up. With withMoney true it shows GetSCGPPanel and returns that panel's
	/// sharedInstance, otherwise GetGPPanel's.
	/// </summary>
	static GetGPPanel Open(bool withMoney)
	{
		Play.Reset();
		Play.Boot();
		Host.Run(2);
		if (withMoney) {
			GetSCGPPanel.Show();
		} else {
			GetGPPanel.Show();
		}
		Host.Run(1);
		return withMoney ? GetSCGPPanel.sharedInstance : GetGPPanel.sharedInstance;
	}

	/// <summary>
	/// The half second after the tap gives the handlers that follow a tap time to run before the
	/// caller asserts.
	/// </summary>
	static void TapButton(HTOButton button)
	{
		Play.Tap(button.gameObject);
		Host.Run(0.5f);
	}

	/// <summary>
	/// Both conditions must hold: the loading overlay clone exists and the gesture recognizer holds
	/// an HTOAll hit-test object, the blocker that takes taps while a purchase is in progress.
	/// </summary>
	static bool IsLoading()
	{
		return GameObject.Find("Loading(Clone)") != null && DefaultUIGestureRecognizer.sharedInstance.hitTestObjects.Exists(h => h is HTOAll);
	}

	/// <summary>
	/// Counts exact matches only, so a call that merely contains the string is not counted.
	/// </summary>
	static int Count(System.Collections.Generic.List<string> calls, string call)
	{
		return calls.FindAll(c => c == call).Count;
	}

	[Fact]
	public void UnpaidPurchaseRecoversThePanel()
	{
		// On the default platform a purchase that is not paid is retried, then fails with a
		// message and gives the panel back.
		GetGPPanel panel = Open(false);
		int finished = 0;
		GetGPPanel.onFinish += () => finished++;
		// The exact call string expected when the second product button is tapped.
		string buy = "purchaseProduct " + CurrentPlatformSetting.productIds[1] + " 1";
		Assert.True(panel.dialog.gameObject.active);
		Assert.False(panel.dialog.noButton.gameObject.active);

		// Play.Tap is used here instead of TapButton so the loading state can be checked right
		// after the tap, before any retry has run.
		Play.Tap(panel.dialog.otherButtons[1].gameObject);
		Assert.True(IsLoading());
		Assert.False(panel.dialog.otherButtons[0].enabled);
		Assert.Equal(1, Count(StoreKitController.calls, buy));
		Assert.Equal(1, Count(FlurryController.calls, "LogEvent In App Purchase - Enter in App Purchase"));

		// iOS retries three times, then the failure shows; taps meanwhile hit the blocker.
		Host.Run(1);
		// 4 is the first call plus the three retries, all within one simulated second.
		Assert.Equal(4, Count(StoreKitController.calls, buy));
		Assert.Equal("Connection fail", panel.messageDialog.message.text);
		Assert.Contains("LogEvent In App Purchase - Fail in App Purchase", FlurryController.calls);
		// A tap on product 2 while loading must not reach the store, because the blocker takes it.
		TapButton(panel.dialog.otherButtons[2]);
		Assert.DoesNotContain(StoreKitController.calls, c => c.Contains(CurrentPlatformSetting.productIds[2]));
		// Dismissing the failure message ends loading and re-enables the product buttons.
		TapButton(panel.messageDialog.yesButton);
		Assert.False(IsLoading());
		Assert.True(panel.dialog.otherButtons[0].enabled);

		// A second unpaid purchase retries as the first did.
		TapButton(panel.dialog.otherButtons[1]);
		Host.Run(1);
		// The log is cumulative: 4 calls from the first purchase plus 4 from this one gives 8.
		Assert.Equal(8, Count(StoreKitController.calls, buy));
		TapButton(panel.messageDialog.yesButton);

		// A cancel brings the panel back without a message.
		Play.Tap(panel.dialog.otherButtons[0].gameObject);
		// The cancel callback arrives for product 0 right after its tap.
		StoreKitManager.testCancelPurchase(CurrentPlatformSetting.productIds[0]);
		Host.Run(1);
		Assert.False(IsLoading());
		Assert.False(panel.messageDialog.gameObject.active);
		Assert.Contains("LogEvent In App Purchase - Exit in App Purchase", FlurryController.calls);
		// Nothing was paid, so no gold was credited.
		Assert.Equal(0, GlobalStatus.sharedInstance.cash);

		// The dialog's yes button closes the panel and raises onFinish once.
		TapButton(panel.dialog.yesButton);
		Assert.Equal(1, finished);
		Assert.False(panel.dialog.gameObject.active);
	}

	[Fact]
	public void AndroidFailsWithoutRetry()
	{
		Play.Reset();
		// The platform is set between Reset and Boot so boot takes the Android path.
		Host.SetPlatform(RuntimePlatform.Android);
		Play.Boot();
		Host.Run(2);
		GetGPPanel.Show();
		Host.Run(1);
		GetGPPanel panel = GetGPPanel.sharedInstance;
		TapButton(panel.dialog.otherButtons[0]);
		Host.Run(1);
		// Exactly one purchaseProduct call: Android does not retry before showing the same failure
		// text.
		Assert.Single(StoreKitController.calls, c => c.StartsWith("purchaseProduct"));
		Assert.Equal("Connection fail", panel.messageDialog.message.text);
	}

	[Fact]
	public void TestMadeSuccessCreditsMoneyOrGold()
	{
		// The money-and-gold panel is opened, and the player is saved in slot 0 so credits can
		// also be checked on the saved copy.
		GetGPPanel panel = Open(true);
		Player player = new Player(CareerIndex.Hammer);
		player.saveIndex = 0;
		SharedData.setCurrentPlayer(player);
		int purchased = 0;
		GetGPPanel.onPurchased += () => purchased++;

		Play.Tap(panel.dialog.otherButtons[4].gameObject);
		StoreKitManager.testMakePurchaseSucceed(CurrentPlatformSetting.productIds[4]);
		Host.Run(1);
		// Product 4 credits 2000 money, both on the live player and in slot 0.
		Assert.Equal(2000, player.money);
		Assert.Equal(2000, SharedData.loadPlayer(0).money);
		Assert.Equal(1, purchased);
		Assert.Equal("Purchase completed", panel.messageDialog.message.text);
		Assert.Contains("LogEvent In App Purchase - Buy product 4", FlurryController.calls);
		// Loading stays on until the completion message is dismissed.
		Assert.True(IsLoading());
		TapButton(panel.messageDialog.yesButton);
		Assert.False(IsLoading());

		Play.Tap(panel.dialog.otherButtons[0].gameObject);
		StoreKitManager.testMakePurchaseSucceed(CurrentPlatformSetting.productIds[0]);
		Host.Run(1);
		// Product 0 credits 10 gold pieces, also written to the encrypted "GlobalStatus" record.
		Assert.Equal(10, GlobalStatus.sharedInstance.cash);
		Assert.Equal(10, EncryptedData.LoadObject<GlobalStatus>("GlobalStatus").cash);
		Assert.Equal(2000, player.money);
		TapButton(panel.messageDialog.yesButton);

		// A success for an unknown id arrives with no tap before it; cash is unchanged, but
		// onPurchased still fires, taking purchased from 1 to 2, and the id is logged.
		StoreKitManager.testMakePurchaseSucceed("com.example.unknown");
		Host.Run(1);
		Assert.Equal(10, GlobalStatus.sharedInstance.cash);
		Assert.Equal(2, purchased);
		Assert.Contains("Wrong product ID recieved: com.example.unknown", Host.log);

		// On Android the billing plugin's success event credits the same way.
		Host.SetPlatform(RuntimePlatform.Android);
		Play.Tap(panel.dialog.otherButtons[3].gameObject);
		IABAndroidManager.testMakePurchaseSucceed(CurrentPlatformSetting.productIds[3]);
		Host.Run(1);
		// Product 3 adds 500: 2000 + 500 = 2500.
		Assert.Equal(2500, player.money);
		Assert.Equal(3, purchased);
		Assert.Equal("Purchase completed", panel.messageDialog.message.text);
	}

	[Fact]
	public void OfferWallPointsBecomeGold()
	{
		// Tapping the offer-wall button opens offers and logs the entry while the gold panel stays
		// open.
		GetGPPanel panel = Open(false);
		int received = 0;
		GameDelegate.onTapPointReceived += () => received++;

		TapButton(panel.dialog.otherButtons[3]);
		Assert.Contains("showOffers", TapjoyController.calls);
		Assert.Contains("LogEvent TapJoy - Enter TapJoy Downlaod Page", FlurryController.calls);
		Assert.True(panel.dialog.gameObject.active);

		TapjoyController.testGivePoints(30);
		// The credit does not arrive with testGivePoints; it waits up to 11 simulated seconds for
		// the next getTapPoints poll to pick the points up.
		Host.RunUntil(() => GlobalStatus.sharedInstance.cash > 0, 11);

		Assert.Equal(30, GlobalStatus.sharedInstance.cash);
		Assert.Equal(30, EncryptedData.LoadObject<GlobalStatus>("GlobalStatus").cash);
		// The points are spent back to 0 with spendTapPoints 30, so a later poll cannot credit
		// them again.
		Assert.Equal(0, TapjoyController.tapPoints);
		Assert.Contains("spendTapPoints 30", TapjoyController.calls);
		Assert.Equal(1, received);
		Assert.Contains("LogEvent TapJoy - Success TapJoy Downlaod", FlurryController.calls);
		Toast toast = (Toast)Object.FindObjectOfType(typeof(Toast));
		Assert.Equal("You receive 30 gold pieces from Tapjoy!", toast.message.text);
		// After 11 more seconds the toast is gone and cash is still 30, with no double credit.
		Host.Run(11);
		Assert.Equal(30, GlobalStatus.sharedInstance.cash);
		Assert.Null(Object.FindObjectOfType(typeof(Toast)));
	}

	[Fact]
	public void NoPointPollingWhileAStagePlays()
	{
		// A player one exp short of level 5 with 490 coins, 100 reported by an earlier win, wins level 1 by tapping.
		StandardStage stage = StageScene.Enter<StandardStage>(1, p => { p.level = 4; p.exp = 599; p.money = 490; p.moneyReached[0] = true; });
		TapjoyController.testGivePoints(30);
		// Polls made before the stage starts; the count must not grow while it plays.
		int polls = Count(TapjoyController.calls, "getTapPoints");
		Play.Tap(GameObject.Find("ok btn"));
		// Each pass taps the hole of every active enemy not already dying, so each enemy is hit
		// once, until the stage reports finished or 60 seconds pass.
		Assert.True(Host.RunUntil(() => {
			foreach (Enemy e in StageScene.Enemies()) {
				if (e.gameObject.active && !e.isGoingToDie()) {
					StageScene.TapHole(StageScene.HoleOf(e));
				}
			}
			return stage.getIsFinished();
		}, 60));
		Host.Run(12);
		// Twelve seconds after the win there are still no new polls and no credit, though 30
		// points are waiting.
		Assert.Equal(polls, Count(TapjoyController.calls, "getTapPoints"));
		Assert.Equal(0, GlobalStatus.sharedInstance.cash);
		// The win reports the money newly reached.
		Assert.Equal(5, stage.player.level);
		// Only the two newly reached milestones are logged, in order; the already marked one is
		// not repeated.
		Assert.Equal(new[] { "LogEvent Money reach 200", "LogEvent Money reach 500" }, FlurryController.calls.FindAll(c => c.Contains("Money reach")));

		NavigationController.sharedInstance.popScene();
		// Back on the level map polling resumes: no credit after 4 seconds, then the 30 points
		// land within 2 more.
		Host.RunUntil(() => Application.loadedLevelName == "LevelMap_Garden", 5);
		Host.Run(4);
		Assert.Equal(0, GlobalStatus.sharedInstance.cash);
		Host.Run(2);
		Assert.Equal(30, GlobalStatus.sharedInstance.cash);
	}

	[Fact]
	public void BannersAndAnalytics()
	{
		Play.Reset();
		Host.SetPlatform(RuntimePlatform.Android);
		Play.Boot();
		// Android boot sets a 30000 ms session continue time.
		Assert.Contains("setContinueSessionMillis 30000", FlurryController.calls);
		TapjoyAndroidManager.testDisplayAdResponse();
		Assert.Equal(new[] { "showDisplayAd 80,0" }, TapjoyAndroid.calls);

		GameObject banner = new GameObject("banner");
		banner.AddComponent<ShowTapjoyBanner>();
		// Unity defers Object.Destroy to the end of the frame, so Host.Step is needed before
		// destroyBanner is logged.
		Object.Destroy(banner);
		Host.Step();
		Assert.Equal(new[] { "createBanner 0,0", "destroyBanner" }, TapjoyController.calls.FindAll(c => c.Contains("Banner")));

		// The log is cleared so only the session calls from pause, resume and quit are compared.
		FlurryController.calls.Clear();
		Host.Pause(true);
		Host.Pause(false);
		Host.Quit();
		Assert.Equal(new[] { "onEndSession", "onStartSession", "onEndSession" }, FlurryController.calls);

		// Levels 2 and 8 report the pay-per-action ids, each change all those passed; level 1 none.
		Player player = new Player(CareerIndex.Hammer);
		// 50 exp keeps level 1, which reports no pay-per-action id.
		player.exp = 50;
		player.updateLevel();
		Assert.DoesNotContain(TapjoyController.calls, c => c.StartsWith("actionComplete"));
		// Each pay-per-action id is mapped to the exact call string the controller logs for it.
		string[] ids = System.Array.ConvertAll(CurrentPlatformSetting.tapjoyPlayPerActionIDs, id => "actionComplete " + id);
		player.exp = 120;
		player.updateLevel();
		Assert.Equal(new[] { ids[0] }, TapjoyController.calls.FindAll(c => c.StartsWith("actionComplete")));
		// 250 + 400 + 600 + 850 + 1150 + 1500 = 4750 exp, which the test expects to give level 8.
		player.exp = 250 + 400 + 600 + 850 + 1150 + 1500;
		player.updateLevel();
		Assert.Equal(8, player.level);
		// Each level change reports every id for the levels passed so far, not only new ones, so
		// ids[0] appears twice.
		Assert.Equal(new[] { ids[0], ids[0], ids[1], ids[2] }, TapjoyController.calls.FindAll(c => c.StartsWith("actionComplete")));
	}
}
