// Stand-in for the PlayFab SDK's error, error codes (PlayFab's real names) and settings.
using System.Collections.Generic;

namespace PlayFab
{
	public enum PlayFabErrorCode
	{
		Unknown = 1,
		ConnectionError = 2,
		Success = 0,
		InvalidParams = 1000,
		AccountNotFound = 1001,
		AccountBanned = 1002,
		InvalidUsernameOrPassword = 1003,
		InvalidTitleId = 1004,
		InvalidEmailAddress = 1005,
		EmailAddressNotAvailable = 1006,
		InvalidUsername = 1007,
		InvalidPassword = 1008,
		UsernameNotAvailable = 1009,
		AccountAlreadyLinked = 1011,
		LinkedAccountAlreadyClaimed = 1012,
		InvalidFacebookToken = 1013,
		AccountNotLinked = 1014,
		ItemNotFound = 1047,
		InvalidVirtualCurrency = 1051,
		WrongVirtualCurrency = 1052,
		WrongPrice = 1053,
		NameNotAvailable = 1058,
		InsufficientFunds = 1059,
		NotAuthenticated = 1074,
		InvalidEmailOrPassword = 1142,
		ServiceUnavailable = 1123
	}

	public class PlayFabError
	{
		public int HttpCode;
		public string HttpStatus;
		public PlayFabErrorCode Error;
		public string ErrorMessage;
		public Dictionary<string, List<string>> ErrorDetails = new Dictionary<string, List<string>>();
		public object CustomData;

		public string GenerateErrorReport() => ErrorMessage;
		public override string ToString() => Error + ": " + ErrorMessage;
	}

	public static class PlayFabSettings
	{
		public static string TitleId;
	}
}
