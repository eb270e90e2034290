/*
 * Puts LUFAPI requests behind one shared LegoAPI object: sign-in check, login URL, saving and
 * loading two state slots (common and pool), currency balance, withdraw, deposit and the
 * friendship list. Most public calls refuse to run when the user is not signed in, and
 * state-service calls first apply the matching LUFSettings. Each call stores its callbacks and
 * arguments in fields, records lastRequest, then builds and executes one request whose listeners
 * point back at this class. Success handlers treat an ErrorText of "Response was empty" as no
 * error. Fail reads lastRequest to reissue the same call, up to MAX_ATTEMPTS in total, before
 * calling the stored fail callback.
 */
using UnityEngine;
using System;
using LUFAPI.events;
using LUFAPI.net.stateservice;
using LUFAPI.net.friends;
using LUFAPI.application;
using LUFAPI.util;
using LUFAPI.user;
using System.Xml;
using TorroNor;

/**
* Front end to communicate with the LUF API.
* By including this in the project, we can communicate to the persistent states service.
* <br/><br/>
* LUF Required
*
**/
public class LegoAPI
{
	#region private vars	
	private string lastInteraction;
	
	private const bool IS_STANDALONE = false;
	
	/// <summary>
	/// Two config blocks for two state-service slots; whichever was applied last is what
	/// ApplicationSettings holds.
	/// </summary>
	private LUFSettings commonGameSettings;
	private LUFSettings poolGameSettings;
	
	/// <summary>
	/// One success/fail pair per request kind, kept so Fail can reissue the request with the same
	/// callbacks or report the final failure.
	/// </summary>
	private ReturnFunction onLoggedInSuccess;
	private ReturnFunction onLoggedInFail;
	private ReturnFunction onSaveSuccess;
	private ReturnFunction onSaveFail;
	private ReturnFunction onSaveCommonSuccess;
	private ReturnFunction onSaveCommonFail;
	private ReturnFunction onLoadSuccess;
	private ReturnFunction onLoadFail;
	private ReturnFunction onGetLoginURLSuccess;
	private ReturnFunction onGetLoginURLFail;
	private ReturnFunction onBalanceSuccess;
	private ReturnFunction onBalanceFail;
	private ReturnFunction onDepositSuccess;
	private ReturnFunction onDepositFail;
	private ReturnFunction onWithdrawSuccess;
	private ReturnFunction onWithdrawFail;
	private ReturnFunction onFriendshipListSuccess;
	private ReturnFunction onFriendshipListFail;
	
	/// <summary>
	/// Kept so a retried save resends the same document.
	/// </summary>
	private XmlDocument saveCommonXML;
	private XmlDocument savePoolXML;
	
	private GetLoginUrl getLoginURLRequest;
	private IsUserSignedIn isUserSignedInRequest;
	private SaveState saveState;
	private GetState loadState;
	private GetBalance getBalance;
	private WithdrawCurrency withdrawCurrency;
	private DepositCurrency depositCurrency;
	private GetFriendshipList getFriendshipList;
	
	/// <summary>
	/// Which slot the last LoadGame targeted; read by Fail for retries and by onSuccessfulLoad to
	/// choose the string to fill.
	/// </summary>
	private bool isLoadCommon;
	#endregion
	
	#region private vars
	private XmlDocument _loadedCommonXml = null;
	private XmlDocument _loadedGameXml = null;
	private Neuron _loadedDataNeuronHierarchy = null;
	#endregion
	
	#region functions to expose ubnity function to other classes
	
	/// <summary>
	/// Raw loaded text for the common and pool slots, each wrapped in a save element by
	/// onSuccessfulLoad; empty until a load stores something.
	/// </summary>
	public string xmlStringLoaded = string.Empty;
	public string xmlStringGameLoaded = string.Empty;
	
	public string loginURL = string.Empty;
	
	/// <summary>
	/// Parsed on the first access after each load and then cached. An empty string, when nothing is
	/// saved, reads as an empty save.
	/// </summary>
	public XmlDocument loadedCommonXml
	{
		get
		{
			if(_loadedCommonXml == null)
			{
				_loadedCommonXml = new XmlDocument();
				// A null resolver stops the parser from fetching external resources such as DTDs.
				_loadedCommonXml.XmlResolver = null;
				// Unescapes the four entities before parsing. &amp; is replaced last, so
				// "&amp;lt;" becomes "&lt;" rather than "<".
				_loadedCommonXml.LoadXml((xmlStringLoaded.Length == 0 ? "<save></save>" : xmlStringLoaded).Replace("&lt;", "<").Replace("&gt;",">").Replace("&quot;", "\"").Replace("&amp;", "&"));
			}
			return _loadedCommonXml;
		}
	}
	
	public XmlDocument loadedGameXml
	{
		get
		{
			if(_loadedGameXml == null)
			{
				_loadedGameXml = new XmlDocument();
				_loadedGameXml.XmlResolver = null;
				// Same unescape-and-parse as loadedCommonXml, over the pool slot. Example: a
				// stored "<save>&lt;coins&gt;5&lt;/coins&gt;</save>" parses as a save element
				// holding one coins element with text 5.
				_loadedGameXml.LoadXml((xmlStringGameLoaded.Length == 0 ? "<save></save>" : xmlStringGameLoaded).Replace("&lt;", "<").Replace("&gt;",">").Replace("&quot;", "\"").Replace("&amp;", "&"));
			}
			return _loadedGameXml;
		}
	}
	
	/// <summary>
	/// Built from xmlStringLoaded, the common slot, and cached until the next load, as loadedCommonXml.
	/// </summary>
	public Neuron loadedDataNeuronHierarchy
	{
		get
		{
			if(_loadedDataNeuronHierarchy == null)
			{
				// Uses XMLLoader.PreprocessXML instead of the entity replacements above, and is
				// reset only by common-slot loads.
				_loadedDataNeuronHierarchy = Neuron.generate(XMLLoader.PreprocessXML(xmlStringLoaded), null);
			}
			return _loadedDataNeuronHierarchy;
		}
	}
	
	/// <summary>
	/// Starts as an empty array and is replaced on each successful friendship list request.
	/// </summary>
	public string[] friendsList = new string[0];
	
	private static LegoAPI _instance;
	
	public static LegoAPI Instance
	{
		get
		{
			return createInstance();
		}
	}
	
	/// <summary>
	/// Creates the shared object on first use. The constructor also sets _instance, so building one
	/// directly replaces the shared one.
	/// </summary>
	public static LegoAPI createInstance()
	{
		if(_instance == null)
		{
			_instance = new LegoAPI();
		}
		return _instance;
	}
	#endregion
	
	#region get current state
	/// <summary>
	/// Updated only by onSuccessfulBalance; withdraw and deposit do not change it.
	/// </summary>
	public int currentBalance = 0;
	
	/// <summary>
	/// Amounts of the latest withdraw and deposit, reused when Fail retries them.
	/// </summary>
	private int currentWithdraw = 0;
	private int currentDeposit = 0;
	#endregion
	
	/// <summary>
	/// Starts PENDING, which IsSignedIn treats as not signed in, so state and currency calls fail
	/// at once until UserSignedIn sets SIGNED_IN.
	/// </summary>
	public ESignedIn isSignedIn = ESignedIn.PENDING;
	
	private ELastRequest lastRequest = ELastRequest.NOTHING;
	
	public XmlDocument xmlFriendshipList;
	
	/// <summary>
	/// When true, success and sign-in paths log extra detail, some of it through LogError.
	/// </summary>
	private static bool DO_DEBUG = true;
	private static int MAX_ATTEMPTS = 3;
	
	/// <summary>
	/// Counts attempts including the first. Trace: attempt 1 fails, so 2 and retry; that fails, so
	/// 3 and retry; that fails with 3 &gt;= 3, so reset to 1 and call the fail callback. Three
	/// requests go out in total.
	/// </summary>
	private int attempts = 1;
	
	/// <summary>
	/// Reads the config node once. The two LUFSettings only hold their blocks here, while the
	/// friends service URLs and the isAes flag are written into ApplicationSettings now and not
	/// reapplied per request.
	/// </summary>
	public LegoAPI ()
	{	
		UnityEngine.Debug.LogWarning("LUF INITIALISING...");
		
	    /***** READ IN CONFIG VARS ******/
	    Neuron config = Facades<TorroNorRoot>.Instance.getChild("config");
	    /**** COMMON GAMESTATE CONFIG ****/
	    commonGameSettings = new LUFSettings(config.getChild("stateServiceCommonConfiguration"), "YOUR_COMMON_STATESERVICE_KEY"  );
	    /**** POOL GAMESTATE CONFIG ****/
	    poolGameSettings = new LUFSettings(config.getChild("stateServicePoolConfiguration"),   "YOUR_POOL_STATESERVICE_KEY" );
	    
	    /**** FRIENDS SERVICES CONFIG ****/
	    Neuron neuron = config.getChild("friendsServices");
	    // Without a friendsServices block, the friends settings keep whatever ApplicationSettings
	    // already holds.
	    if(neuron != null)
	    {
	    	Neuron isAes = neuron.getChild("isAes");
	    	if(isAes != null)
	    	{
	    		ApplicationSettings.FRIENDS_IS_ENCRYPTED = isAes.Value.Bool;
	    	}
	   	    ApplicationSettings.Instance.tokenUrl = setValueIfAttributeExists(neuron,ApplicationSettings.Instance.tokenUrl,"tokenUrl");
	   	    ApplicationSettings.Instance.balanceUrl = setValueIfAttributeExists(neuron,ApplicationSettings.Instance.balanceUrl,"balanceUrl");
	    	ApplicationSettings.Instance.depositUrl = setValueIfAttributeExists(neuron,ApplicationSettings.Instance.depositUrl,"depositUrl");
	    	ApplicationSettings.Instance.withdrawUrl = setValueIfAttributeExists(neuron,ApplicationSettings.Instance.withdrawUrl,"withdrawUrl");
	    }
		
		///////////////////////////////////////
		
		attempts = 1;
		
		UnityEngine.Debug.LogWarning("LUF INITIALISATION COMPLETE!");
		
		_instance = this;
	}
	
	/// <summary>
	/// Same as the LUFSettings helper but uses getChild; a null result leaves the current value in
	/// place.
	/// </summary>
	private string setValueIfAttributeExists(Neuron parent,string returnString, string attributeName)
    {
    	Neuron attribute = parent.getChild(attributeName);
    	if(attribute != null)
    	{
    		returnString = attribute.Value.String;
    	}
    	return returnString;
    }
	
	/// <summary>
	/// Shared failure listener for every request, and also called by success handlers on error
	/// text. It does nothing once lastRequest is NOTHING, so a failure arriving after a handler has
	/// cleared it is ignored.
	/// </summary>
	private void Fail(IEventData eData)
	{
		UnityEngine.Debug.LogError("...failed");
		
		if(lastRequest == ELastRequest.NOTHING)
		{
			return;
		}
		
		UnityEngine.Debug.LogWarning("LUF RETURNED FAIL RESPONSE.");
		
		if(eData == null)
		{
			UnityEngine.Debug.LogWarning("LUF ERROR: eData NULL");
		}
		else
		{
			UnityEngine.Debug.LogWarning("LUF ERROR: " + eData.ErrorText);
		}
		// On the last allowed attempt the counter is reset before the fail callback runs, so the
		// next request starts again at 1.
		if(attempts >= MAX_ATTEMPTS)
		{
			UnityEngine.Debug.LogError("LUF RETURNED FAIL RESPONSE " + attempts + " TIMES FOR COMMAND [" + lastRequest + "]. EXECUTING ON FAIL FUNCTION.");
			
			attempts = 1;
			
			switch(lastRequest)
			{
				// A final sign-in failure goes through UserNotSignedIn, which also marks the user
				// NOT_SIGNED_IN and clears lastRequest.
				case ELastRequest.CHECK_SIGN_IN:
				UserNotSignedIn(eData);
				break;
				case ELastRequest.LOAD_GAME:
				if(onLoadFail != null) onLoadFail();
				break;
				case ELastRequest.SAVE_COMMON_GAME:
				if(onSaveCommonFail != null) onSaveCommonFail();
				break;
				case ELastRequest.SAVE_POOL_GAME:
				if(onSaveFail != null) onSaveFail();
				break;
				case ELastRequest.GET_LOG_IN_URL:
				if(onGetLoginURLFail != null) onGetLoginURLFail();
				break;
				case ELastRequest.BALANCE:
				if(onBalanceFail != null) onBalanceFail();
				break;
				case ELastRequest.WITHDRAW:
				if(onWithdrawFail != null) onWithdrawFail();
				break;
				case ELastRequest.DEPOSIT:
				if(onDepositFail != null) onDepositFail();
				break;
				case ELastRequest.FRIENDSHIPLIST:
				if(onFriendshipListFail != null) onFriendshipListFail();
				break;
				default:
				break;
			}
		}
		else
		{
			attempts++;
			
			UnityEngine.Debug.LogWarning("LUF making attempt " + attempts +  "...");
			
			// Retries call the public methods again with the stored callbacks and arguments, so
			// each reruns its own sign-in check and settings apply.
			switch(lastRequest)
			{
				case ELastRequest.CHECK_SIGN_IN:
				checkLogIn(onLoggedInSuccess, onLoggedInFail, 0);
				break;
				case ELastRequest.LOAD_GAME:
				LoadGame(isLoadCommon, onLoadSuccess, onLoadFail);
				break;
				case ELastRequest.SAVE_COMMON_GAME:
				SaveCommonGame(saveCommonXML, onSaveCommonSuccess, onSaveCommonFail);
				break;
				case ELastRequest.SAVE_POOL_GAME:
				SavePoolGame(savePoolXML, onSaveSuccess, onSaveFail);
				break;
				case ELastRequest.GET_LOG_IN_URL:
				GetLoginURL(onGetLoginURLSuccess, onGetLoginURLFail);
				break;
				case ELastRequest.BALANCE:
				GetBalance(onBalanceSuccess, onBalanceFail);
				break;
				case ELastRequest.WITHDRAW:
				WithdrawCurrency(currentWithdraw, onWithdrawSuccess, onWithdrawFail);
				break;
				case ELastRequest.DEPOSIT:
				DepositCurrency(currentDeposit, onDepositSuccess, onDepositFail);
				break;
				case ELastRequest.FRIENDSHIPLIST:
				GetFriendshipList(onFriendshipListSuccess, onFriendshipListFail);
				break;
				default:
				break;
			}
		}
	}
	
	#region Check log in
	/// <summary>
	/// Applies the common settings before asking whether the user is signed in, with no sign-in
	/// precondition.
	/// </summary>
	public void checkLogIn(ReturnFunction onLoggedInSuccess, ReturnFunction onLoggedInFail, int logInResponse = 0)
	{
	   	
        Debug.Log(" *********** CHECK SIGN IN ************* ");
        /// Set the do call back to inform the game that the login has completed
		commonGameSettings.apply();
		this.onLoggedInSuccess = onLoggedInSuccess;
		this.onLoggedInFail = onLoggedInFail;
		lastRequest = ELastRequest.CHECK_SIGN_IN;
		isUserSignedInRequest = new IsUserSignedIn();
		// Unlike the other requests, the first listener is null, so the answer arrives only
		// through UserSignedIn, UserNotSignedIn or Fail.
		isUserSignedInRequest.setListeners(null, Fail,UserSignedIn,UserNotSignedIn);
		isUserSignedInRequest.execute();
	}
	
	/// <summary>
	/// Also registered as a listener on every other request, so any of them reporting a signed-in
	/// user clears lastRequest and calls onLoggedInSuccess. The username is stored in PlayerPrefs
	/// only after that callback returns.
	/// </summary>
	private void UserSignedIn(IEventData eData)
	{
		if(eData.ErrorText.Length > 0 && eData.ErrorText != "Response was empty")
		{
			UnityEngine.Debug.LogError("LUF ERROR LOGGING IN");
			Fail(eData);
			return;
		}
		
		if(DO_DEBUG)
		{
			UnityEngine.Debug.LogError("LUF PLPLPL = UserSignedIn. UserName [" + eData.getVal("username") + "]");
		}
		
        Debug.Log(" *********** UserSignedIn ************* ");
		isSignedIn = ESignedIn.SIGNED_IN;
		lastRequest = ELastRequest.NOTHING;
		
		onLoggedInSuccess();
		
		PlayerPrefs.SetString("Previous Username",eData.getVal("username"));
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Registered on every request as well. A not-signed-in report from a save, load or currency
	/// call therefore calls onLoggedInFail, not that call's own fail callback.
	/// </summary>
	private void UserNotSignedIn(IEventData eData)
	{
		if(DO_DEBUG)
		{
			Debug.Log("LUF PLPLPL = UserNotSignedIn");
		}
		isSignedIn = ESignedIn.NOT_SIGNED_IN;
		lastRequest = ELastRequest.NOTHING;
		
		if(onLoggedInFail != null)
			onLoggedInFail();
	}
	#endregion
	
	#region Save game
	/// <summary>
	/// When not signed in, the fail callback runs at once and lastRequest, attempts and the stored
	/// callbacks are left unchanged. Otherwise the common settings are applied before the request
	/// is built, and the document is kept for retries.
	/// </summary>
	public void SaveCommonGame(XmlDocument xmlSaveData, ReturnFunction onSaveSuccess, ReturnFunction onSaveFail)
	{
		if(IsSignedIn == false)
		{
			Debug.LogWarning("Cannot save state. User not logged in.");
			if(onSaveFail != null) onSaveFail();
			return;
		}
		
		commonGameSettings.apply();
		
		Debug.Log(" - SAVE GAME ID: " + ApplicationSettings.STATESERVICE_GAME_ID );
		
		onSaveCommonSuccess = onSaveSuccess;
		onSaveCommonFail = onSaveFail;
		saveCommonXML = xmlSaveData;
		lastRequest = ELastRequest.SAVE_COMMON_GAME;
		
		saveState = new SaveState(xmlSaveData,0,0);
		saveState.setListeners(onSuccessfulCommonSave,Fail,UserSignedIn,UserNotSignedIn);
		saveState.execute();
	}
	
	/// <summary>
	/// Same flow as SaveCommonGame with the pool settings. Its callbacks go into onSaveSuccess and
	/// onSaveFail, so Fail can tell the two saves apart.
	/// </summary>
	public void SavePoolGame(XmlDocument xmlSaveData, ReturnFunction onSaveSuccess, ReturnFunction onSaveFail)
	{
		if(IsSignedIn == false)
		{
			Debug.LogWarning("Cannot save state. User not logged in.");
			if(onSaveFail != null) onSaveFail();
			return;
		}
		
		poolGameSettings.apply();
		
		Debug.Log(" - SAVE GAME ID: " + ApplicationSettings.STATESERVICE_GAME_ID );
		
		this.onSaveSuccess = onSaveSuccess;
		this.onSaveFail = onSaveFail;
		savePoolXML = xmlSaveData;
		lastRequest = ELastRequest.SAVE_POOL_GAME;
		
		saveState = new SaveState(xmlSaveData,0,0);
		saveState.setListeners(onSuccessfulSave,Fail,UserSignedIn,UserNotSignedIn);
		saveState.execute();
	}
	
	/// <summary>
	/// Clears the retry state before calling the pool-save callback. Any ErrorText other than empty
	/// or "Response was empty" goes to Fail instead.
	/// </summary>
	private void onSuccessfulSave(StateServiceEventData eData)
	{
		if(eData.ErrorText.Length > 0 && eData.ErrorText != "Response was empty") 
		{
			UnityEngine.Debug.LogError("LUF ERROR SAVING DATA");
			Fail(eData);
			return;
		}
		
		attempts = 1;
		lastRequest = ELastRequest.NOTHING;
		
		if(DO_DEBUG)
		{
			UnityEngine.Debug.LogError("LUF SAVED SUCCESSFULLY!");
			UnityEngine.Debug.LogError("LUF Response length: " + eData.ResponseText.Length);
			UnityEngine.Debug.LogError("LUF Response: " + eData.ResponseText);
		}
		if(onSaveSuccess != null) onSaveSuccess();
	}
	
	/// <summary>
	/// Same as onSuccessfulSave, but calls the common-save callback.
	/// </summary>
	private void onSuccessfulCommonSave(StateServiceEventData eData)
	{
		if(eData.ErrorText.Length > 0 && eData.ErrorText != "Response was empty") 
		{
			UnityEngine.Debug.LogError("LUF ERROR SAVING DATA");
			Fail(eData);
			return;
		}
		
		attempts = 1;
		lastRequest = ELastRequest.NOTHING;
		
		if(DO_DEBUG)
		{
			UnityEngine.Debug.LogError("LUF SAVED SUCCESSFULLY!");
			UnityEngine.Debug.LogError("LUF Response length: " + eData.ResponseText.Length);
			UnityEngine.Debug.LogError("LUF Response: " + eData.ResponseText);
		}
		if(onSaveCommonSuccess != null) onSaveCommonSuccess();
	}
	#endregion
	
	#region Load game data
	
	public void LoadCommonGame(ReturnFunction onLoadSuccess, ReturnFunction onLoadFail)
	{
		LoadGame(true, onLoadSuccess, onLoadFail);
	}
	
	public void LoadPoolGame(ReturnFunction onLoadSuccess, ReturnFunction onLoadFail)
	{
		LoadGame(false, onLoadSuccess, onLoadFail);	
	}
	
	/// <summary>
	/// isCommonLoad picks both the settings applied and, through isLoadCommon, which string
	/// onSuccessfulLoad fills. Both public loaders and Fail's retry pass through here.
	/// </summary>
	private void LoadGame(bool isCommonLoad, ReturnFunction onLoadSuccess, ReturnFunction onLoadFail)
	{
		Debug.LogWarning("LegoAPI: LoadGame, isCommonLoad:" +isCommonLoad);
		if(IsSignedIn == false)
		{
			Debug.LogWarning("Cannot load state. User not logged in.");
			if(onLoadFail != null) onLoadFail();
			return;
		}
		
		this.onLoadSuccess = onLoadSuccess;
		this.onLoadFail = onLoadFail;
		lastRequest = ELastRequest.LOAD_GAME;
		
		isLoadCommon = isCommonLoad;
		if(isCommonLoad == true)
		{
			commonGameSettings.apply();	
		}
		else
		{
			poolGameSettings.apply();
		}
		Debug.Log(" - IS COMMON: " + isCommonLoad  );
		
		Debug.Log(" - LOAD GAME ID: " + ApplicationSettings.STATESERVICE_GAME_ID );
		
		// The request cache is cleared on every load, retries included, before GetState is built.
		AStateServiceRequest.clearCache();
       
		loadState = new GetState(0,0);
		loadState.setListeners(onSuccessfulLoad,Fail,UserSignedIn,UserNotSignedIn);
		loadState.execute();
	}

	private void  onSuccessfulLoad (StateServiceEventData eData)
	{
		if(DO_DEBUG)
		{
			Debug.Log(" + onSuccessfulLoad");
		}
		
		if(eData.ErrorText.Length > 0 && eData.ErrorText != "Response was empty")
		{
			if(DO_DEBUG)
			{
				UnityEngine.Debug.LogError("LUF ERROR LOADING DATA");
			}
			Fail(eData);
			return;
		}
		
		attempts = 1;
		lastRequest = ELastRequest.NOTHING;
		
		// The documents parsed from the previous load are dropped. A missing "save" value stores an
		// empty string, which the loadedCommonXml and loadedGameXml getters read as an empty save.
		if(isLoadCommon)
		{
			_loadedCommonXml = null;
			_loadedDataNeuronHierarchy = null;
		}
		else
		{
			_loadedGameXml = null;
		}
		if(eData == null || eData.getVal("save") == null)
		{
			if(isLoadCommon)
			{
				xmlStringLoaded = string.Empty;
			}
			else
			{
				xmlStringGameLoaded = string.Empty;
			}
		}
	    else
	    {
			if(isLoadCommon)
			{
	        	// Example: a save value "<a/>" is stored as "<save><a/></save>", which the getters
	        	// then parse.
	        	xmlStringLoaded = "<save>" + eData.getVal("save") + "</save>";
			}
			else
			{
	        	xmlStringGameLoaded = "<save>" + eData.getVal("save") + "</save>";
			}
	    }

		// The callback runs once the string is stored; the XmlDocument itself is parsed later, on
		// first access to a getter.
		if(onLoadSuccess != null) onLoadSuccess();
	}

	/// <summary>
	/// Runs without a sign-in check and applies the common settings first. On success the URL is
	/// copied from the request object into loginURL.
	/// </summary>
	public void GetLoginURL(ReturnFunction onGetLoginURLSuccess, ReturnFunction onGetLoginURLFail)
	{
		commonGameSettings.apply();
	
		this.onGetLoginURLSuccess = onGetLoginURLSuccess;
		this.onGetLoginURLFail = onGetLoginURLFail;
		lastRequest = ELastRequest.GET_LOG_IN_URL;
		
		getLoginURLRequest = new GetLoginUrl();
		getLoginURLRequest.setListeners(onSuccessfulLoginURLRequest,Fail,UserSignedIn,UserNotSignedIn);
		getLoginURLRequest.execute();
	}
	
	private void onSuccessfulLoginURLRequest(StateServiceEventData eData)
	{
		if(eData.ErrorText.Length > 0 && eData.ErrorText != "Response was empty")
		{
			Fail(eData);
			return;
		}
		
		lastRequest = ELastRequest.NOTHING;
		attempts = 1;
		
		loginURL = getLoginURLRequest.LoginUrl;
	
		if(onGetLoginURLSuccess != null) 
			onGetLoginURLSuccess();
	}
	#endregion
	
	
	#region balance
	/// <summary>
	/// No LUFSettings is applied here, so ApplicationSettings keeps the values from the last apply
	/// call and the friends URLs from the constructor.
	/// </summary>
	public void GetBalance(ReturnFunction onBalanceSuccess, ReturnFunction onBalanceFail)
	{
		if(IsSignedIn == false)
		{
			Debug.LogWarning("Cannot load state. User not logged in.");
			if(onBalanceFail != null) onBalanceFail();
			return;
		}
		
		Debug.Log("************ PRE BALANCE *********************");
		
		this.onBalanceSuccess = onBalanceSuccess;
		this.onBalanceFail = onBalanceFail;
		lastRequest = ELastRequest.BALANCE;
		
		getBalance = new GetBalance();
		getBalance.setListeners(onSuccessfulBalance,Fail,UserSignedIn,UserNotSignedIn);
		getBalance.execute();
	}
	
	private void onSuccessfulBalance(FriendsEventData eData)
	{
		Debug.Log("************ BALANCE SUCCESS  !!!!  *********************");
		
		if(eData.ErrorText.Length > 0 && eData.ErrorText != "Response was empty") 
		{
			Debug.Log("************ BALANCE SUCCESS - BUT EMPTY !!!!  *********************");
			if(DO_DEBUG)
			{
				UnityEngine.Debug.LogError("LUF ERROR LOADING DATA");
			}
			Fail(eData);
			return;
		}
		
		attempts = 1;
		lastRequest = ELastRequest.NOTHING;
		
		// Read from the request object, not from eData.
		currentBalance = getBalance.value;
		
		if(onBalanceSuccess != null) onBalanceSuccess();
	}
	#endregion
	
	#region withdraw
	public void WithdrawCurrency(int withdrawAmount, ReturnFunction onWithdrawSuccess, ReturnFunction onWithdrawFail)
	{	
		if(IsSignedIn == false)
		{
			Debug.LogWarning("Cannot load state. User not logged in.");
			if(onWithdrawFail != null) onWithdrawFail();
			return;
		}
		
		this.onWithdrawSuccess = onWithdrawSuccess;
		this.onWithdrawFail = onWithdrawFail;
		currentWithdraw = withdrawAmount;
		lastRequest = ELastRequest.WITHDRAW;
		
		withdrawCurrency = new WithdrawCurrency(currentWithdraw);
		withdrawCurrency.setListeners(onSuccessfulWithdraw,Fail,UserSignedIn,UserNotSignedIn);
		
		UnityEngine.Debug.LogError("withdrawing currency...");
		withdrawCurrency.execute();
	}
	
	private void onSuccessfulWithdraw(FriendsEventData eData)
	{
		if(eData.ErrorText.Length > 0 && eData.ErrorText != "Response was empty") 
		{
			if(DO_DEBUG)
			{
				UnityEngine.Debug.LogError("LUF ERROR LOADING DATA");
			}
			Fail(eData);
			return;
		}
		
		attempts = 1;
		lastRequest = ELastRequest.NOTHING;
		
		UnityEngine.Debug.LogError("...currency withdrawal successful");
		if(onWithdrawSuccess != null) onWithdrawSuccess();
	}
	#endregion
	
	#region deposit
	/// <summary>
	/// Mirrors WithdrawCurrency with currentDeposit and the deposit callbacks.
	/// </summary>
	public void DepositCurrency(int depositAmount, ReturnFunction onDepositSuccess, ReturnFunction onDepositFail)
	{	
		if(IsSignedIn == false)
		{
			Debug.LogWarning("Cannot load state. User not logged in.");
			if(onDepositFail != null) onDepositFail();
			return;
		}

		this.onDepositSuccess = onDepositSuccess;
		this.onDepositFail = onDepositFail;
		currentDeposit = depositAmount;
		lastRequest = ELastRequest.DEPOSIT;
		
		depositCurrency = new DepositCurrency(currentDeposit);
		depositCurrency.setListeners(onSuccessfulDeposit,Fail,UserSignedIn,UserNotSignedIn);
		
		UnityEngine.Debug.LogError("depositing currency...");
		depositCurrency.execute();
	}
	
	private void onSuccessfulDeposit(FriendsEventData eData)
	{
		// This logs before the ErrorText check, so it appears even when the deposit goes on to
		// Fail.
		UnityEngine.Debug.LogError("...deposit successful");
		if(eData.ErrorText.Length > 0 && eData.ErrorText != "Response was empty") 
		{
			if(DO_DEBUG)
			{
				UnityEngine.Debug.LogError("LUF ERROR LOADING DATA");
			}
			Fail(eData);
			return;
		}
		
		attempts = 1;
		lastRequest = ELastRequest.NOTHING;
		
		if(onDepositSuccess != null) onDepositSuccess();
	}
	#endregion

	#region get friendship list
	
	/// <summary>
	/// Uses this class's own logging handlers as the callbacks.
	/// </summary>
	public void GetFriendshipList()
	{
		GetFriendshipList(OnGetFriendshipListSuccess, OnGetFriendshipListFail);
	}
	
	public void GetFriendshipList(ReturnFunction onFriendshipListSuccess, ReturnFunction onFriendshipListFail)
	{
		UnityEngine.Debug.Log("----------------getting friendship list..");
		if(IsSignedIn == false)
		{
			Debug.LogWarning("Cannot load GetFriendshipList. User not logged in.");
			if(onFriendshipListFail != null) onFriendshipListFail();
			return;
		}
		
		this.onFriendshipListSuccess = onFriendshipListSuccess;
		this.onFriendshipListFail = onFriendshipListFail;
		lastRequest = ELastRequest.FRIENDSHIPLIST;
		
		getFriendshipList = new GetFriendshipList();
		getFriendshipList.setListeners(onSuccessfulFriendshipList,Fail,UserSignedIn,UserNotSignedIn);
		getFriendshipList.execute();
	}
	
	private void onSuccessfulFriendshipList(FriendsEventData eData)
	{
		UnityEngine.Debug.Log("---------------- ...onSuccessfulFriendshipList");
		if(eData.ErrorText.Length > 0 && eData.ErrorText != "Response was empty") 
		{
			if(DO_DEBUG)
			{
				UnityEngine.Debug.LogError("LUF ERROR LOADING DATA");
			}
			Fail(eData);
			return;
		}
		
		attempts = 1;
		lastRequest = ELastRequest.NOTHING;
		
		// friends comes from the request object and xmlFriendshipList from eData; both are
		// overwritten on each success.
		friendsList = getFriendshipList.friends;
		
		xmlFriendshipList = eData.XmlData;
		
		UnityEngine.Debug.Log("----------------onFriendshipListSuccess = " + onFriendshipListSuccess);
		if(onFriendshipListSuccess != null) onFriendshipListSuccess();
	}
	#endregion

	#region misc
	public bool IsSignedIn {
		// Only SIGNED_IN counts; PENDING and NOT_SIGNED_IN both read as false.
		get { return isSignedIn == ESignedIn.SIGNED_IN; }
	}
	#endregion
	
	#region friends cal back
	/// <summary>
	/// Callback shape used for every success and fail hook: no arguments, no result.
	/// </summary>
	public delegate void ReturnFunction();
	/// <summary>
	/// Only logs each entry after unescaping the four entities, with &amp;amp; last. A null or
	/// empty list logs a warning instead.
	/// </summary>
	private void OnGetFriendshipListSuccess()
	{
		Debug.Log("OnGetFriendshipListSuccess");
		if(Instance.friendsList == null || Instance.friendsList.Length == 0)
		{
			UnityEngine.Debug.LogWarning("--------------------------------No Friend Avatar data");
		}
		else
		{
			UnityEngine.Debug.Log("--------FRIENDS' DATA-------------");
			foreach(string friend in Instance.friendsList)
            {
               XmlDocument friendDoc = new XmlDocument();
               string temp = friend.Replace("&lt;", "<").Replace("&gt;",">").Replace("&quot;", "\"").Replace("&amp;", "&");
               UnityEngine.Debug.Log("FriendData [" + temp + "]");
            }
		}
	}
	
	private void OnGetFriendshipListFail()
	{
		UnityEngine.Debug.LogError("--------------------------Friend Avatar data failed");
	}
	#endregion
}

namespace TorroNor
{
    /// <summary>
    /// Named integer codes ADD 0, MERGE 1 and NO_ADD 2. They are static fields rather than
    /// constants, so they can be reassigned.
    /// </summary>
    public class CreationMode
    {
        public static int ADD = 0;
        public static int MERGE = 1;
        public static int NO_ADD = 2;
    }

    /// <summary>
    /// Same style: CHANGE 0 and NO_CHANGE 1.
    /// </summary>
    public class ChangeMode
    {
        public static int CHANGE = 0;
        public static int NO_CHANGE = 1;
    }
}
