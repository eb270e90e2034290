/*
 * Routes named messages from the neuron message system to game objects registered by name through
 * the string indexer. "PlayAnimation", "SetAnimTime", "SendMessage" and "SendMessage_1StringArg"
 * messages have their child neurons unpacked and passed on; other names get only the base
 * handling. The public PlayAnimation and SendMessage log and skip names that were never
 * registered.
 */
using UnityEngine;
using System.Collections.Generic;
using TorroNor;


public class GameItemFacade : Neuron 
{
	/// <summary>
	/// Set by the constructor, so it refers to the most recently constructed instance.
	/// </summary>
	public static GameItemFacade Instance;

	private Dictionary<string, RegisterGameItem> _gameObjectDictionary = new Dictionary<string, RegisterGameItem>();
	
	public GameItemFacade(Neuron parent, CreationParameters parameters)
		: base(parent, parameters)
    {
		Instance = this;
		
		// register this facade to the store
		Facades<GameItemFacade>.Register(this);
    }
	
	public RegisterGameItem this[ string name ]
	{
		get
		{
			// Returns null for unregistered names instead of throwing.
			if( _gameObjectDictionary.ContainsKey( name ) )
			{
				return _gameObjectDictionary[ name ];	
			}
			
			return null;
		}
		set
		{
			// Assignment replaces any earlier registration under the same name.
			_gameObjectDictionary[ name ] = value;
			
			Debug.Log(">> Registered game item: " + name );
		}
	}


	
	public override void onMessage(Neuron messageItem, Neuron resultItem) 
	{
		base.onMessage(messageItem, resultItem);

		switch(messageItem.getName())
		{
		case "PlayAnimation":
			Debug.Log(messageItem.serialize());
			OnPlayAnimation( messageItem.tryGetChild("animation"), 
			                 messageItem.tryGetChild("gameObject"),
			                 messageItem.tryGetChild("crossfadeTime"),
			                 messageItem.tryGetChild("speed"));
			break;
		case "SetAnimTime":
			OnSetAnimTime( messageItem.tryGetChild("time"), messageItem.tryGetChild("gameObject"));
			break;
		case "SendMessage":
			Debug.Log(messageItem.serialize());
			OnSendMessage( messageItem.tryGetChild("message"), messageItem.tryGetChild("gameObject"));
			break;
		case "SendMessage_1StringArg":
			Debug.Log(messageItem.serialize());
			OnSendMessage( messageItem.tryGetChild("message"), messageItem.tryGetChild("gameObject"), messageItem.tryGetChild("arg0"));
			break;
		default:
			break;	
		}
	}

	private void OnPlayAnimation( Neuron animation, Neuron gameObject, Neuron crossfadeTime = null, Neuron speed = null )
	{
		if( animation == null || gameObject == null )
		{
			Debug.LogWarning( "GameItemFacade: something is missing-> gameObject Neuron = " + gameObject + " animation Neuron = " + animation );
			return;
		}
		
		// A missing crossfadeTime defaults to 0 and a missing speed to 1; message-driven playback
		// passes no completion callback.
		PlayAnimation( gameObject.Text, animation.Text, null, crossfadeTime != null ? crossfadeTime.Number : 0, speed != null ? speed.Number : 1);
	}

	private void OnSetAnimTime( Neuron time, Neuron gameObject )
	{
		// There is no registration or null check here, so an unregistered name makes the
		// dictionary indexer throw and a missing child neuron causes a null dereference.
		_gameObjectDictionary[ gameObject.Text ].SetAnimTime( time.Number );
	}

	public void PlayAnimation( string gameObject, string animation, OnAnimationComplete onComplete = null, float crossfadeTime = 0, float speed = 1 )
	{
		if( !_gameObjectDictionary.ContainsKey(gameObject) )
		{
			Debug.LogWarning("GameItemFacade: no such game object '" + gameObject + "'" );
			return;
		}
		Debug.Log("Playing animation " + animation + " on gameObject " + gameObject );
			
		_gameObjectDictionary[ gameObject ].PlayAnimation( animation, onComplete, crossfadeTime, speed );
	}
	


	private void OnSendMessage( Neuron message, Neuron gameObject )
	{
		if( message == null || gameObject == null )
		{
			Debug.LogWarning( "GameItemFacade: something is missing-> gameObject Neuron = " + gameObject + " message Neuron = " + message );
			return;
		}
		
		SendMessage( gameObject.Text, message.Text );
	}

	private void OnSendMessage( Neuron message, Neuron gameObject, Neuron arg0 )
	{
		// All three children are required; if any is absent the message is logged and dropped.
		if( message == null || gameObject == null || arg0 == null )
		{
			Debug.LogWarning( "GameItemFacade: something is missing-> gameObject Neuron = " + gameObject + " message Neuron = " + message + ", arg0 = " + arg0);
			return;
		}
		
		SendMessage( gameObject.Text, message.Text, arg0.Text);
	}
	
	public void SendMessage( string gameObject, string message, params string[] args )
	{
		if( !_gameObjectDictionary.ContainsKey(gameObject) )
		{
			Debug.LogWarning("GameItemFacade: no such game object '" + gameObject + "'" );
			return;
		}
		Debug.Log("Sending message " + message + " on gameObject " + gameObject );
		
		// The receiving method gets the whole string array as its single argument; a call with no
		// extra args passes an empty array.
		_gameObjectDictionary[ gameObject ].gameObject.SendMessage(message, (object)args);
	}

	public bool DoesContainItem( string gameObject )
	{
		return _gameObjectDictionary.ContainsKey( gameObject );
	}
}
