using StandIn;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootReachesTheTitleWithItsPersistentObjects()
	{
		Play.Reset();
		Play.Boot();
		Assert.Equal("SaveLoadScene", Application.loadedLevelName);
		Assert.NotNull(Object.FindObjectOfType(typeof(GameDelegate)));
		Assert.NotNull(Object.FindObjectOfType(typeof(LoadScene2)));
		Assert.NotNull(Object.FindObjectOfType(typeof(NavigationController)));
		Assert.NotNull(Object.FindObjectOfType(typeof(PurchaseManager)));
		Assert.NotNull(Object.FindObjectOfType(typeof(AdController)));
		Assert.Contains(FlurryController.calls, c => c == "onStartSession");
	}

	[Fact]
	public void SettingsSurviveAFreshRead()
	{
		Play.Reset();
		GlobalStatus.sharedInstance.setMusicEnabled(false);
		GlobalStatus.sharedInstance.setSFXEnabled(false);
		GlobalStatus.Save();

		GlobalStatus read = EncryptedData.LoadObject<GlobalStatus>("GlobalStatus");
		Assert.False(read.isMusicEnabled);
		Assert.False(read.isSFXEnabled);
		Assert.False(Utility.isMusicEnabled);
		Assert.False(Utility.isSFXEnabled);
	}
}
