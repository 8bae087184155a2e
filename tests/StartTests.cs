/*
 * Boots the game from a reset and checks that it lands on the title level with its persistent
 * controllers in place. It then checks that a scene request made while an earlier one is still
 * under way is dropped. The second test enters a stage and loads each career's weapon file and
 * each level file of list 0 through PropertyComponentLoader.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootReachesTheTitleWithItsPersistentObjects()
	{
		// Reset comes before Boot so the boot starts from a known state rather than what an
		// earlier test left behind.
		Play.Reset();
		Play.Boot();
		Assert.Equal("SaveLoadScene", Application.loadedLevelName);
		Assert.NotNull(Object.FindObjectOfType(typeof(GameDelegate)));
		Assert.NotNull(Object.FindObjectOfType(typeof(LoadScene2)));
		Assert.NotNull(Object.FindObjectOfType(typeof(NavigationController)));
		Assert.NotNull(Object.FindObjectOfType(typeof(PurchaseManager)));
		Assert.NotNull(Object.FindObjectOfType(typeof(AdController)));
		Assert.Contains(FlurryController.calls, c => c == "onStartSession");

		// Once the gear has opened, a second load asked for while it closes in again is dropped.
		Host.Run(1.5f);
		System.Collections.Generic.List<string> loads = new System.Collections.Generic.List<string>();
		// The hook is appended with += rather than replaced, so any builder set earlier still
		// runs; each level that is actually built is recorded.
		Host.sceneBuilder += level => loads.Add(level);
		NavigationController.sharedInstance.goScene("WorldMap");
		// One step lets the WorldMap request begin before the second request arrives.
		Host.Step();
		NavigationController.sharedInstance.goScene("careerSelection");
		Host.Run(3);
		// After three seconds only WorldMap has been built, so the careerSelection request was
		// ignored.
		Assert.Equal(new[] { "WorldMap" }, loads);
	}

	[Fact]
	public void EveryShippedDataFileLoadsThroughTheGamesLoaders()
	{
		// The stage is entered first because each load is given it.
		Stage stage = StageScene.Enter<StandardStage>(1);
		Assert.Equal(new[] { "Kaeden", "Eleanor", "SirWilhelm" }, SharedData.characterSettings.Select(c => c.prefix));
		foreach (CharacterSetting.CharacterSettingProperty career in SharedData.characterSettings) {
			Assert.IsType<Attacker>(new PropertyComponentLoader(career.weaponFileName).load(stage)[0]);
		}
		Assert.Equal(2, SharedData.levelSettingsList.Count);
		for (int level = 0; level < SharedData.getLevelSettings(0).Count; level++) {
			// getLevelFileName follows selectedLevelIndex, so this loop walks every level in list
			// 0.
			SharedData.selectedLevelIndex = level;
			Assert.IsType<StageComponentList>(new PropertyComponentLoader(SharedData.getLevelFileName()).load(stage)[0]);
		}
		Assert.NotEmpty(GameUnitConstant.sharedInstance.getGameUnitDefsForPlayer(SharedData.currentPlayer));
		Assert.NotNull(stage.player.getEquipedSkillAt(0));
	}
}
