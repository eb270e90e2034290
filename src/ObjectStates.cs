using TorroNor;


using UnityEngine;

/// <summary>
/// Per-axis mode read through IGUIAnchor.anchorModeH and anchorModeV.
/// </summary>
public enum AnchorMode
{
    Center,
    Stretch, 
    Dock
}

public enum ELastRequest
{
	CHECK_SIGN_IN, //Signing in, creating/retreiving GUID
	SAVE_COMMON_GAME, //Saving just the common items between games (like spins and wins)
	SAVE_POOL_GAME, //Saving the items requiring plaeyr position
	LOAD_GAME, //Loading all information from last game
	GET_LOG_IN_URL, //Getting the URL we can go to in order to have a login box appear in our browser
	BALANCE, //Getting the players current balance
	WITHDRAW, // initiating a withdrawal
	DEPOSIT, //Initiating a deposit
	FRIENDSHIPLIST, //Obtaining a list of other players who're friends with this player
	NOTHING
};

public enum ESignedIn
{
	SIGNED_IN,
	NOT_SIGNED_IN,
	PENDING
};
