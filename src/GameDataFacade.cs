/*
 * Holds per-session game data (login state, cash, owned items, a completed flag and star ratings)
 * and mirrors parts of it to a remote account. The constructor registers the facade and starts a
 * login check; on success the balance is fetched and loading runs as a chain: common game, then
 * pool game, then owned items and the completed flag are read from the loaded XML. Prices and
 * winnings come from the child neurons "Item Statistics" and "Task Statistics". Unlocking and
 * completing change memory first and write to the loaded XML and save it only when signed in.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;
using TorroNor;

public class GameDataFacade : Neuron {
	private Neuron _items;
	private Neuron _tasks;
	private LoginStatus _loginStatus;
	/// <summary>
	/// Starting cash used until a balance arrives; OnGetBalanceSuccess overwrites it.
	/// </summary>
	private int _cash = 5;
	private List<string> ownedItems = new List<string>();
	public bool hasCompleted = false;
	public int selectedGirl = 0;
	public string partyGirlName = null;
	/// <summary>
	/// Indexed by girl number, matching positions in GamesMaker.GIRL_NAMES, which has five entries.
	/// </summary>
	private int[] starRatings = new int[5];

	public enum LoginStatus
	{
		Undetermined,
		LoggedIn,
		NotLoggedIn
	}

	public GameDataFacade(Neuron parent, CreationParameters parameters)
		: base(parent, parameters)
	{
		_items = getChild("Item Statistics");
		_tasks = getChild("Task Statistics");

		// register this facade to the store
		Facades<GameDataFacade>.Register(this);


		// Try and iniate RGS login.
		Log("checkLogIn");
		LegoAPI.Instance.checkLogIn(OnLoggedIn, OnNotLoggedIn, 0);
	}

	private void OnLoggedIn()
	{
		Log("Logged in");
		_loginStatus = LoginStatus.LoggedIn;
		LegoAPI.Instance.GetBalance(OnGetBalanceSuccess, OnGetBalanceFail);
		LegoAPI.Instance.GetFriendshipList();

		// Load saved game.

		LoadGame();
	}

	private void OnNotLoggedIn()
	{
		Log("Not logged in");
		_loginStatus = LoginStatus.NotLoggedIn;
	}

	private void OnGetBalanceSuccess()
	{
		Log("Got ballance: " + LegoAPI.Instance.currentBalance);
		_cash = LegoAPI.Instance.currentBalance;
	}

	private void OnGetBalanceFail()
	{
		Log("Failed to get ballance");
	}

	public int GetWinnings(string task)
	{
		// Reads the neuron at path "<task>/winnings" and truncates its number to int.
		return (int)_tasks.getNeuron(string.Format("{0}/winnings", task)).Number;
	}

	public void AddWinnings(string task)
	{
		// Local cash rises first whatever the login state; the deposit is sent only when logged
		// in, and its outcome is only logged.
		_cash += GetWinnings(task);
		if (loggedIn)
			LegoAPI.Instance.DepositCurrency(GetWinnings(task), OnDepositSuccess, OnDepositFailed);
	}

	private void OnDepositSuccess()
	{
		Log("Deposit successful");
	}

	private void OnDepositFailed()
	{
		Log("Deposit failed");
	}

	public LoginStatus loginStatus
	{
		get
		{
			return _loginStatus;
		}
	}

	public bool loggedIn
	{
		get
		{
			return _loginStatus == LoginStatus.LoggedIn;
		}
	}

	public int cash
	{
		get
		{
			return _cash;
		}
		set
		{
			_cash = value;
		}
	}

	public int GetItemPrice(string item)
	{
		// An item with no "price" child is priced 0, which OwnsItem treats as already owned.
		Neuron priceNeuron = _items.getChild(item).tryGetChild("price");
		if (priceNeuron == null)
			return 0;
		return (int)priceNeuron.Value.getNumber();
	}

	public void LoadOwnedItems()
	{
		XmlNodeList itemNodes = LegoAPI.Instance.loadedGameXml.GetElementsByTagName("OwnedItems");
		if (itemNodes.Count > 0)
		{
			// The saved value is comma-separated, so "Bar1,Sunbed2" adds the two entries "Bar1"
			// and "Sunbed2".
			foreach (string item in itemNodes[0].InnerText.Split(new char[] { ',' }))
			{
				Log("OwnedItem found: " + item);
				ownedItems.Add(item);
			}
		}
		else
		{
			Log("No OwnedItems found");
		}
	}

	public bool OwnsItem(string item)
	{
		// Free items count as owned even if never unlocked.
		return ownedItems.Contains(item) || (GetItemPrice(item) == 0);
	}

	public bool CanAffordItem(string item)
	{
		return cash >= GetItemPrice(item);
	}

	public int numOwnedItems
	{
		get { 
			return ownedItems.Count; 
		}
	}

	private string ownedItemsString
	{
		get
		{
			string result = string.Empty;
			foreach (string item in ownedItems)
			{
				result += item + ",";

			}
			// Drops the trailing comma: items a and b build "a,b," and return "a,b".
			result = result.Remove(result.Length - 1);
			return result;
		}
	}

	public void UnlockItem(string item)
	{
		Facades<TrackingFacade>.Instance.setMetricData("item", item);
		Facades<TrackingFacade>.Instance.LogCustomMetric( "UnlockedItem" );	

		// The owned list and cash change before the signed-in check, so these apply offline as
		// well.
		ownedItems.Add(item);
		cash -= GetItemPrice(item);


		if (!LegoAPI.Instance.IsSignedIn)
			return;

		Log("Saving items: " + ownedItemsString);

		XmlElement node;
		// Reuses the first OwnedItems element if present, otherwise appends one under the document
		// root, so later unlocks overwrite the same element's text.
		XmlNodeList existingItems = LegoAPI.Instance.loadedGameXml.GetElementsByTagName("OwnedItems");
		if (existingItems.Count == 0)
		{
			Log("OwnedItems element does not exist, creating");
			node = LegoAPI.Instance.loadedGameXml.CreateElement("OwnedItems");
			LegoAPI.Instance.loadedGameXml.DocumentElement.AppendChild(node);
		}
		else
		{
			node = (XmlElement)existingItems[0];
		}

		node.InnerText = ownedItemsString;

		LegoAPI.Instance.SavePoolGame(LegoAPI.Instance.loadedGameXml, () =>
			{
				Log("game saved");
			}, () =>
			{
				Log("game save failed");
			});

		// Take cash out of account		

		LegoAPI.Instance.WithdrawCurrency(GetItemPrice(item), () =>
		{
			Log("withdraw currency succeeded");
		}, () => 
			{
				Log("withdraw currency failed");
			});
	}

	public int SpecialGirl(string item)
	{
		// Maps an item's "girl" text to its index in GIRL_NAMES; -1 when there is no girl child or
		// no name matches.
		Neuron girlNeuron = _items.getChild(item).tryGetChild("girl");
		if (girlNeuron == null)
			return -1;
		string girl = girlNeuron.Text;
		for (int i = 0; i < GamesMaker.GIRL_NAMES.Length; ++i)
		{
			if (GamesMaker.GIRL_NAMES[i] == girl)
				return i;
		}
		return -1;
	}

	public int GetRating(int girl = -1)
	{
		// With no girl index the rating is computed live: builds minus MIN_NUMBER_OF_BUILDS plus
		// 2, capped at 4, plus 1 for a special item. With a minimum of 5 and 6 builds: min(6-5+2,
		// 4) = 3, then 4 if a special item was built.
		if (girl == -1)
			return Mathf.Min(GameState.Instance.buildCount - GamesMaker.MIN_NUMBER_OF_BUILDS + 2, 4) + (GameState.Instance.hasBuiltSpecialItem ? 1 : 0);
		return starRatings[girl];
	}

	public void RecordRating()
	{
		// Stores the live rating under selectedGirl; GetRating with that index later returns this
		// snapshot.
		starRatings[selectedGirl] = GetRating();
	}

	public void LogCompleted()
	{
		hasCompleted = true;

		if (!LegoAPI.Instance.IsSignedIn)
			return;

		XmlElement node;
		XmlNodeList existingItems = LegoAPI.Instance.loadedGameXml.GetElementsByTagName("Completed");
		if (existingItems.Count == 0)
		{
			Log("Completed element does not exist, creating");
			node = LegoAPI.Instance.loadedGameXml.CreateElement("Completed");
			LegoAPI.Instance.loadedGameXml.DocumentElement.AppendChild(node);
		}
		else
		{
			node = (XmlElement)existingItems[0];
		}
		// Loading only checks whether this element exists; its text is not read back.
		node.InnerText = "true";
		
		LegoAPI.Instance.SavePoolGame(LegoAPI.Instance.loadedGameXml, () =>
			{
				Log("'Completed' set to true");
			}, () =>
			{
				Log("'Completed' set failed");
			});
	}

	public void LoadGame()
	{
		Log("LoadGame");
		LegoAPI.Instance.LoadCommonGame(onLoadCommonSuccess, () =>
		{
			Log("LoadPool failed");
		});
	}
	
	private void onLoadCommonSuccess()
	{
		Log( "LoadCommonGame succeeded" );
		if (LegoAPI.Instance.xmlStringLoaded != null && LegoAPI.Instance.xmlStringLoaded != string.Empty)
		{
			Log("common save data: " + LegoAPI.Instance.xmlStringLoaded);
		}
		LegoAPI.Instance.LoadPoolGame(onLoadPoolSuccess, () =>
			{
				Log("LoadPool failed");
			});
	}
	
	//--- Pool loading return functions --------------------------------------------------
	
	private void onLoadPoolSuccess()
	{
		Log( "LoadPool succeeded" );
		if (LegoAPI.Instance.xmlStringGameLoaded != null && LegoAPI.Instance.xmlStringGameLoaded != string.Empty)
		{
			Log("" + LegoAPI.Instance.xmlStringGameLoaded);
			// Goes through the registered facade instance rather than this object.
			Facades<GameDataFacade>.Instance.LoadOwnedItems();
			// hasCompleted is true exactly when any Completed element exists in the loaded XML.
			hasCompleted = (LegoAPI.Instance.loadedGameXml.GetElementsByTagName("Completed").Count > 0);
			Log("hasCompleted = " + hasCompleted);
		}
	}

	private void Log(string message)
	{
		Debug.LogWarning("=========== GameDataFacade: " + message);
	}
}
