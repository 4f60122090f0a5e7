// Stand-in for the PlayFab SDK's error, error codes (PlayFab's real names) and settings.
using System.Collections.Generic;

namespace PlayFab
{
	public enum PlayFabErrorCode
	{
		InvalidParams = 1000,
		AccountNotFound = 1001,
		AccountBanned = 1002,
		InvalidUsernameOrPassword = 1003,
		EmailAddressNotAvailable = 1006,
		UsernameNotAvailable = 1009,
		AccountAlreadyLinked = 1011,
		LinkedAccountAlreadyClaimed = 1012,
		InvalidFacebookToken = 1013,
		ItemNotFound = 1047,
		InvalidVirtualCurrency = 1051,
		WrongVirtualCurrency = 1052,
		WrongPrice = 1053,
		NameNotAvailable = 1058,
		InsufficientFunds = 1059,
		NotAuthenticated = 1074,
		InvalidEmailOrPassword = 1142
	}

	/// <summary>
	/// Only Error, ErrorMessage and ErrorDetails; the SDK's class also has HttpCode, HttpStatus and
	/// CustomData.
	/// </summary>
	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;
		public Dictionary<string, List<string>> ErrorDetails = new Dictionary<string, List<string>>();
		public override string ToString() => Error + ": " + ErrorMessage;
	}

	public static class PlayFabSettings
	{
		public static string TitleId;
	}
}
