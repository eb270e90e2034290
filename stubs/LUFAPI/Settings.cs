// Stand-in for the online-account client library (not the real client): its settings, and who
// is signed in at the account server's stand-in.
namespace LUFAPI.application
{
	/// <summary>Where the services are. The state-service URL names the local folder that holds the accounts.</summary>
	public class ApplicationSettings
	{
		public static ApplicationSettings Instance = new ApplicationSettings();

		public static string STATESERVICE_XOR_KEY = string.Empty;
		public static bool FRIENDS_IS_ENCRYPTED;

		public static string STATESERVICE_GAME_ID { get { return Instance.gameId; } }
		public static string STATESERVICE_URL { get { return Instance.ssURL; } }

		public string gameId = string.Empty;
		public string ssURL = string.Empty;
		public string codeValidationURL = string.Empty;
		public string soapHost = string.Empty;
		public string soapMethod = string.Empty;
		public string soapMethodXMLns = string.Empty;
		public string soapAction = string.Empty;
		public string tokenUrl = string.Empty;
		public string balanceUrl = string.Empty;
		public string depositUrl = string.Empty;
		public string withdrawUrl = string.Empty;
	}
}

namespace LUFAPI.user
{
	/// <summary>Who is signed in: whoever the host or a test names; nobody by default.</summary>
	public static class SignedInUser
	{
		public static string name;
	}
}
