using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// The game's analytics events, each sent with its parameters as a Unity Analytics custom event.
/// </summary>
public static class CustomEvents {

	/// <summary>
	/// The AnalyticsResult that CustomEvent returns is dropped, so a refused or failed send goes
	/// unnoticed.
	/// </summary>
	static void send(string eventName, Dictionary<string, object> parameters) {
		Analytics.CustomEvent(eventName, parameters);
	}

	public static void AN_EventALevel(string eventName) {
		// Sent with no parameters, only the event name.
		send(eventName, new Dictionary<string, object>());
	}

	public static void AN_UserParamEvent(string eventName, string playerId) {
		send(eventName, new Dictionary<string, object> { { "playerId", playerId } });
	}

	public static void AN_OppParamEvent(string eventName, string playerId, string opponent) {
		send(eventName, new Dictionary<string, object> { { "playerId", playerId }, { "opponent", opponent } });
	}

	public static void AN_CharacterParamEvent(string eventName, string playerId, string character) {
		send(eventName, new Dictionary<string, object> { { "playerId", playerId }, { "character", character } });
	}

	public static void AN_CharacterPurchaseEvent(string eventName, string playerId, string character, string currency, string amount) {
		send(eventName, new Dictionary<string, object> { { "playerId", playerId }, { "character", character }, { "currency", currency }, { "amount", amount } });
	}

	public static void AN_ResultParamEvent(string eventName, string playerId, string character, float time, string opponent) {
		// time is the only parameter sent as a number; amounts and prices everywhere are strings.
		send(eventName, new Dictionary<string, object> { { "playerId", playerId }, { "character", character }, { "time", time }, { "opponent", opponent } });
	}

	public static void AN_UserChangeCurrencyEvent(string eventName, string playerId, string amount, string price) {
		send(eventName, new Dictionary<string, object> { { "playerId", playerId }, { "amount", amount }, { "price", price } });
	}

	public static void AN_UserRegistrationEvent(string eventName, string playerId, string name, string email, string password) {
		send(eventName, new Dictionary<string, object> { { "playerId", playerId }, { "name", name }, { "email", email }, { "password", password } });
	}

	public static void AN_UserFBRegistrationEvent(string eventName, string playerId, string facebookId, string name) {
		send(eventName, new Dictionary<string, object> { { "playerId", playerId }, { "facebookId", facebookId }, { "name", name } });
	}

	public static void AN_FBLinkEvent(string eventName, string playerId, string facebookId) {
		send(eventName, new Dictionary<string, object> { { "playerId", playerId }, { "facebookId", facebookId } });
	}

	public static void AN_UserOpenChestEvent(string eventName, string playerId, string chest) {
		send(eventName, new Dictionary<string, object> { { "playerId", playerId }, { "chest", chest } });
	}

	public static void AN_UserPayChestEvent(string eventName, string playerId, string chest, string currency, string price) {
		send(eventName, new Dictionary<string, object> { { "playerId", playerId }, { "chest", chest }, { "currency", currency }, { "price", price } });
	}
}
