/*
 * Tests drive the account API's sign-in, saves, currency, friend list and settings through a fresh
 * config whose state service URL is a unique temp folder, so each account is a subfolder of plain
 * files there. The constructor runs before every test: it rebuilds the config, clears the API's
 * cached singleton and clears the signed-in user. The API reports results only through the two
 * callbacks, which bump the success and fail counters the tests assert on. The last two tests
 * instead boot the game through Play and read the game data facade.
 */
using System.IO;
using System.Reflection;
using System.Xml;
using LUFAPI.user;
using TorroNor;
using UnityEngine;
using Xunit;

/// <summary>
/// The online account through LegoAPI as the game calls it, against the account stand-in's files.
/// </summary>
public class AccountTests
{
	/// <summary>
	/// Per-test folder under the system temp path. Accounts are files such as ann/state_common.xml,
	/// ann/friends.txt and ann/balance.txt.
	/// </summary>
	private string _folder;
	/// <summary>
	/// Counters bumped by the callbacks handed to every API call.
	/// </summary>
	private int _succeeded, _failed;

	public AccountTests()
	{
		Play.Quiet();
		new GameObject("Boot").AddComponent<FriendsApplicationBinder>();
		_folder = Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_folder);
		// The common node points the state service at the temp folder. The pool node has no URL of
		// its own.
		Neuron.generate("<root><node name=\"config\">"
			+ "<node name=\"stateServiceCommonConfiguration\" gameId=\"common\" stateServicesURL=\"" + _folder + "\"/>"
			+ "<node name=\"stateServicePoolConfiguration\" gameId=\"pool\"/>"
			+ "<node name=\"friendsServices\" isAes=\"False\" tokenUrl=\"t\" balanceUrl=\"b\" depositUrl=\"d\" withdrawUrl=\"w\"/></node></root>");
		// Nulling the private static instance makes LegoAPI.Instance build a new API against this
		// test's config.
		typeof(LegoAPI).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		SignedInUser.name = null;
	}

	private void Succeeded() { _succeeded++; }
	private void Failed() { _failed++; }

	private LegoAPI SignIn(string user)
	{
		SignedInUser.name = user;
		LegoAPI.Instance.checkLogIn(Succeeded, Failed, 0);
		return LegoAPI.Instance;
	}

	[Fact]
	public void SignInCheck_TellsWhetherSomeoneIsSignedIn()
	{
		// With no user, the login check and a deposit both take the fail callback, so _failed
		// reaches 2. After "ann" signs in, the check succeeds and her name is kept in PlayerPrefs.
		SignIn(null);
		Assert.False(LegoAPI.Instance.IsSignedIn);
		Assert.Equal(1, _failed);
		LegoAPI.Instance.DepositCurrency(3, Succeeded, Failed);
		Assert.Equal(2, _failed);
		SignIn("ann");
		Assert.True(LegoAPI.Instance.IsSignedIn);
		Assert.Equal(1, _succeeded);
		Assert.Equal("ann", PlayerPrefs.GetString("Previous Username"));
	}

	[Fact]
	public void Games_SavedPoolGameLoadsBackAndCommonGameLoads()
	{
		// The common save is read back wrapped in a save element. A pool game with no file yet
		// loads as an empty root.
		Directory.CreateDirectory(Path.Combine(_folder, "ann"));
		File.WriteAllText(Path.Combine(_folder, "ann", "state_common.xml"), "<avatar><id>me</id></avatar>");
		LegoAPI api = SignIn("ann");
		api.LoadCommonGame(Succeeded, Failed);
		Assert.Equal("<save><avatar><id>me</id></avatar></save>", api.xmlStringLoaded);
		Assert.Equal("me", api.loadedDataNeuronHierarchy.getText("avatar/id"));
		api.LoadPoolGame(Succeeded, Failed);
		Assert.Equal(0, api.loadedGameXml.DocumentElement.ChildNodes.Count);
		XmlDocument save = new XmlDocument();
		save.LoadXml("<save><OwnedItems>a,b</OwnedItems></save>");
		api.SavePoolGame(save, Succeeded, Failed);
		api.LoadPoolGame(Succeeded, Failed);
		Assert.Equal("<save><OwnedItems>a,b</OwnedItems></save>", api.xmlStringGameLoaded);
		Assert.Equal("a,b", api.loadedGameXml.DocumentElement.InnerText);
		// Five successes: the login check, LoadCommonGame, LoadPoolGame, SavePoolGame and
		// LoadPoolGame again.
		Assert.Equal(5, _succeeded);
		save.LoadXml("<save><avatar><id>you</id></avatar></save>");
		api.SaveCommonGame(save, Succeeded, Failed);
		api.LoadCommonGame(Succeeded, Failed);
		Assert.Equal("you", api.loadedDataNeuronHierarchy.getText("avatar/id"));
		Assert.Equal("you", api.loadedCommonXml.DocumentElement.InnerText);
		api.GetLoginURL(Succeeded, Failed);
		Assert.EndsWith("/login", api.loginURL);
	}

	[Fact]
	public void Currency_DepositsAndWithdrawalsChangeTheBalance()
	{
		LegoAPI api = SignIn("ann");
		// The balance starts at 0: depositing 10 and withdrawing 4 leaves 6. Withdrawing 7 would
		// go below zero, so it fails after three attempts and the balance stays at 6.
		api.DepositCurrency(10, Succeeded, Failed);
		api.WithdrawCurrency(4, Succeeded, Failed);
		api.GetBalance(Succeeded, Failed);
		Assert.Equal(6, api.currentBalance);
		api.WithdrawCurrency(7, Succeeded, Failed);
		Assert.Equal(1, _failed);
		Assert.Contains("LUF making attempt 3", Play.Log.ToString());
		api.GetBalance(Succeeded, Failed);
		Assert.Equal(6, api.currentBalance);
	}

	[Fact]
	public void FailingService_IsTriedThreeTimesThenFails()
	{
		// A file named "blocked" means no folder can be made beneath it, so every service call
		// fails. It is tried three times, never four, before the fail callback runs once.
		File.WriteAllText(Path.Combine(_folder, "blocked"), "a file, not a folder");
		Facades<TorroNorRoot>.Instance.setValue("config/stateServiceCommonConfiguration/stateServicesURL", Path.Combine(_folder, "blocked", "accounts"));
		SignIn("ann");
		string log = Play.Log.ToString();
		Assert.Contains("LUF making attempt 3", log);
		Assert.DoesNotContain("LUF making attempt 4", log);
		Assert.Contains("EXECUTING ON FAIL FUNCTION", log);
		Assert.Equal(1, _failed);
		Assert.False(LegoAPI.Instance.IsSignedIn);
	}

	[Fact]
	public void FriendList_HoldsTheFriendsSavedStates()
	{
		Directory.CreateDirectory(Path.Combine(_folder, "bob"));
		File.WriteAllText(Path.Combine(_folder, "bob", "state_common.xml"), "<avatar><id>bob</id></avatar>");
		Directory.CreateDirectory(Path.Combine(_folder, "ann"));
		File.WriteAllText(Path.Combine(_folder, "ann", "friends.txt"), "bob\n");
		LegoAPI api = SignIn("ann");
		api.GetFriendshipList(Succeeded, Failed);
		Assert.Equal(new[] { "<avatar><id>bob</id></avatar>" }, api.friendsList);
		Assert.Equal("bob", api.xmlFriendshipList.DocumentElement.FirstChild.Attributes["name"].Value);
		// Friend "dog" is a file rather than a folder, so reading his state fails after three
		// tries. The next call passes a null fail callback, and the counter stays at 1.
		File.WriteAllText(Path.Combine(_folder, "dog"), "a file, not a folder");
		Directory.CreateDirectory(Path.Combine(_folder, "cat"));
		File.WriteAllText(Path.Combine(_folder, "cat", "friends.txt"), "dog\n");
		SignIn("cat");
		api.GetFriendshipList(Succeeded, Failed);
		Assert.Contains("LUF making attempt 3", Play.Log.ToString());
		Assert.Equal(1, _failed);
		api.GetFriendshipList(Succeeded, null);
		Assert.Equal(1, _failed);
	}

	[Fact]
	public void Settings_ApplyOnlyWhatTheConfigHolds()
	{
		// Settings with a null config only log an error.
		new LUFSettings(null, "none").apply();
		Assert.Contains("configParams == null", Play.Log.ToString());
		// Pool is applied last, so its game id and key win. The URL stays the temp folder because
		// the pool node holds none.
		new LUFSettings(Facades<TorroNorRoot>.Instance.getNeuron("config/stateServiceCommonConfiguration"), "common key").apply();
		new LUFSettings(Facades<TorroNorRoot>.Instance.getNeuron("config/stateServicePoolConfiguration"), "pool key").apply();
		Assert.Equal("pool", LUFAPI.application.ApplicationSettings.STATESERVICE_GAME_ID);
		Assert.Equal(_folder, LUFAPI.application.ApplicationSettings.STATESERVICE_URL);
		Assert.Equal("pool key", LUFAPI.application.ApplicationSettings.STATESERVICE_XOR_KEY);
	}

	[Fact]
	public void GameData_SignedInTakesTheAccountsCashItemsAndCompletion()
	{
		// Boot writes ann's files into the lufdata folder first. A balance of 7 plus the "party"
		// winnings gives 12, and that total is written back to balance.txt.
		Play.Boot("ann", lufdata =>
		{
			Directory.CreateDirectory(Path.Combine(lufdata, "ann"));
			File.WriteAllText(Path.Combine(lufdata, "ann", "balance.txt"), "7");
			File.WriteAllText(Path.Combine(lufdata, "ann", "state_pool.xml"), "<OwnedItems>Bar_Stage1_C</OwnedItems><Completed>true</Completed>");
		});
		GameDataFacade data = Facades<GameDataFacade>.Instance;
		Assert.True(data.loggedIn);
		Assert.Equal(7, data.cash);
		Assert.True(data.OwnsItem("Bar_Stage1_C"));
		Assert.False(data.OwnsItem("Bar_Stage1_B"));
		Assert.True(data.hasCompleted);
		data.AddWinnings("party");
		Assert.Equal(12, data.cash);
		Assert.Equal("12", File.ReadAllText("lufdata/ann/balance.txt"));
	}

	[Fact]
	public void GameData_NotSignedInStaysLocal()
	{
		// With no one signed in, winnings and completion change only the local data, and no
		// account folder is created.
		Play.Boot();
		GameDataFacade data = Facades<GameDataFacade>.Instance;
		Assert.Equal(GameDataFacade.LoginStatus.NotLoggedIn, data.loginStatus);
		data.AddWinnings("build");
		data.LogCompleted();
		Assert.Equal(6, data.cash);
		Assert.True(data.hasCompleted);
		Assert.False(Directory.Exists("lufdata/ann"));
	}
}
