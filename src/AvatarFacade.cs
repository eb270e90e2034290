/*
 * Holds the apparel and avatars subtrees and registers itself in the constructor as the shared
 * AvatarFacade instance that ApparelItem and AvatarItem fetch. It picks up both subtrees when an
 * "xmlLoadComplete" message arrives. A LoadAvatar call made before the avatars subtree exists is
 * stored and replayed from that handler.
 */
using UnityEngine;
using TorroNor;

public class AvatarFacade : Neuron {
	
	private Neuron _apparel;
	private Neuron _avatars;
	private string _pendingLoad;
	private SetAvatarOnGirl _postLoad;
	
	public AvatarFacade(Neuron parent, CreationParameters parameters)
		: base( parent, parameters)
	{
		Facades<AvatarFacade>.Register(this);
	}
	
	public AvatarItem this[string avatarName] {
		get { return _avatars.tryGetChild(avatarName) as AvatarItem; }
	}
	
	/// <summary>
	/// Only one pending request is kept, so a second early call replaces the first. On success the
	/// new AvatarItem, named after postLoad.avatar, goes under avatars and postLoad.Do runs.
	/// </summary>
	public bool LoadAvatar(string loadXML, SetAvatarOnGirl postLoad){
		if(_avatars == null ){
			Debug.Log("LoadAvatar: pending load");
			_pendingLoad = loadXML;
			_postLoad = postLoad;
			return false;
		}
		Debug.Log("LoadAvatar: loading now");
		_pendingLoad = null;
		_postLoad = null;
		AvatarItem newAvatar = Neuron.generate(string.Format("<AvatarItem name=\"{0}\"/>",postLoad.avatar)) as AvatarItem;
		if(newAvatar.load(loadXML)==false){
			Debug.LogWarning("LoadAvatar: Load Failed");
			return false;
		}
		Debug.Log("LoadAvatar: adding "+newAvatar.getName());
		_avatars.add(newAvatar); //load the avatar into the tree
		postLoad.Do();
		return true;
	}
	
	public Neuron avatars { get { return _avatars; }}
	
	public Neuron apparel { get { return _apparel; }}
	
	override public void onMessage( Neuron messageItem, Neuron resultItem ){
		switch(messageItem.getName()){
		case "xmlLoadComplete":
			if(_apparel == null ){
				_apparel = tryGetChild("apparel");
				if(_apparel != null) UnityEngine.Debug.Log("Apparel Data Loaded");
			}
			if(_avatars == null ){
				_avatars = tryGetChild("avatars");
				if(_avatars != null) {
					UnityEngine.Debug.Log("Avatar Data Loaded");
					if(_pendingLoad != null){
						LoadAvatar(_pendingLoad, _postLoad);
					}
				}
			}
		break;
		}
	}
	
}
