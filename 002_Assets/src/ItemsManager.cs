/*
 * Unlocks characters (armor) and equips the most recently unlocked one. GiveArmor first ends a
 * test drive of the same character and records whether this is its first unlock. It then
 * optionally shows the purchase window and logs analytics, with milestone events at 2, 3, 10, 20
 * and 30 collected. EquipLast selects the id that GiveArmor stored, so it needs an earlier
 * GiveArmor call. Instance is assigned in Start.
 */
using System.Linq;
using Analytics;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using GameAnalyticsSDK;

public class ItemsManager : UnityEngine.MonoBehaviour {

    public GameController GameController;

    private string _lastHelmetId;
    public static ItemsManager Instance;

	#region Unity lifecycle

	void Start()
	{
		Instance = this;
	}

	#endregion

	public void GiveArmor(string characterId, bool showUi, string source)
	{
		if (GameData.Characters.IsTestDriveActive && GameData.Characters.TestDriveCharacterId == characterId)
		{
		    GameController.StopTestDrive();
		}
        // This must be read before Unlock, because afterwards the character would already count as
        // unlocked.
        var firstTime = !GameData.Characters.IsUnlocked(characterId, false);
        GameData.Characters.Unlock(characterId);
        _lastHelmetId = characterId;
		if (showUi)
		{
			GameController.UIController.HideStartMenu();
			GameController.UIController.ShowPurchaseWindow(characterId, firstTime);
		}
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "Armor", 1, source, characterId);

	    var collectedCount = GameData.Characters.Collected.Count();
	    // A count of 2 logs FirstArmor and 3 logs SecondArmor. Counts of 10, 20 or 30 build names
	    // such as "10ArmorsCollected", and any other count logs nothing.
	    switch (collectedCount)
	    {
	        case 2:
                GameAnalytics.NewDesignEvent("FirstArmor");
	            MonoSingleton<Flurry>.Instance.LogEvent("FirstArmor");
                break;
	        case 3:
	            GameAnalytics.NewDesignEvent("SecondArmor");
                MonoSingleton<Flurry>.Instance.LogEvent("SecondArmor");
	            break;
	        case 10:
	        case 20:
	        case 30:
	            GameAnalytics.NewDesignEvent(collectedCount + "ArmorsCollected");
                MonoSingleton<Flurry>.Instance.LogEvent(collectedCount + "ArmorsCollected");
                break;
	    }
	}

    public void EquipLast()
    {
        if (GameData.Characters.IsTestDriveActive)
        {
            GameController.StopTestDrive();
        }
        // _lastHelmetId holds the id from the latest GiveArmor call.
        GameData.Characters.SelectedCharacterId = _lastHelmetId;
        GameData.Characters.Use(_lastHelmetId);
    }
}
