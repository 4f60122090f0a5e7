using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

/// <summary>
/// The session's globals. The "...Key" fields start with the PlayFab key name and hold the player's value once
/// the data is loaded; the lists are filled at login. resetGlobalVariables puts the key names back and refills the
/// lists with their defaults, as restartGameLogin does.
/// </summary>
public static class GameVariables {

	public static string playerIdKey = "playerId";
	public static string playerNameKey = "playerName";
	public static string levelKey = "Level";
	public static ObscuredString trophiesKey = "Trophies";
	public static ObscuredString softCurrencyKey = "SoftCurrency";
	public static ObscuredString hardCurrencyKey = "HardCurrency";
	public static ObscuredInt totalEventsKey = 5;
	public static ObscuredInt totalCharactersKey = 12;
	public static List<ObscuredString> recordEvent = new List<ObscuredString>();
	public static List<ObscuredString> recordEventChar = new List<ObscuredString>();
	public static List<ObscuredString> oppDefeated = new List<ObscuredString>();
	public static string currentCharacterKey = "CurrentCharacter";
	public static string facebookIdKey = "FacebookId";
	public static string facebookPictureKey = "FacebookPicture";
	public static string facebookEmailKey = "FacebookEmail";
	public static string facebookGenderKey = "FacebookGender";
	public static string facebookAgeKey = "FacebookAge";
	public static string facebookBirthdayKey = "FacebookBirthday";
	public static string facebookLocaleKey = "FacebookLocale";
	public static string facebookTimezoneKey = "FacebookTimezone";
	public static string sceneMainMenuKey = "SceneMainMenu_07";
	public static string playerChestData = string.Empty;
	public static List<string> friendListFB = new List<string>();
	public static List<string> friendNameListFB = new List<string>();
	public static ObscuredString SCname = "coins";
	public static ObscuredString HCname = "gems";

	// The index of a currency's icon: coins first, then gems.
	public static int getCurrencyId(string currency) {
		return currency == "HC" ? 1 : 0;
	}

	public static void resetGlobalVariables() {
		playerIdKey = "playerId";
		playerNameKey = "playerName";
		levelKey = "Level";
		trophiesKey = "Trophies";
		softCurrencyKey = "SoftCurrency";
		hardCurrencyKey = "HardCurrency";

		totalEventsKey = 5;
		recordEvent.Clear();
		recordEventChar.Clear();
		for(int i = 0; i < totalEventsKey; i++) {
			recordEvent.Add("9999");
			recordEventChar.Add("1");
		}

		oppDefeated.Clear();
		for(int i = 0; i < 20; i++) {
			oppDefeated.Add("0");
		}

		currentCharacterKey = "CurrentCharacter";
		facebookIdKey = "FacebookId";
		facebookPictureKey = "FacebookPicture";
		facebookEmailKey = "FacebookEmail";
		facebookGenderKey = "FacebookGender";
		facebookAgeKey = "FacebookAge";
		facebookBirthdayKey = "FacebookBirthday";
		facebookLocaleKey = "FacebookLocale";
		facebookTimezoneKey = "FacebookTimezone";
		sceneMainMenuKey = "SceneMainMenu_07";
	}
}
