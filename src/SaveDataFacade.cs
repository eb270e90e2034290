/*
 * Keeps all save data as one neuron tree, stored as a single PlayerPrefs string, with one child
 * per saved neuron named after it. Load rereads storage and merges the stored child into the given
 * neuron. Save merges the neuron into its child and writes the whole tree back. Both only warn and
 * return false when no child of that name exists, so a matching child must already be present.
 */
using TorroNor;
using UnityEngine;

public class SaveDataFacade : Neuron
{
	const string LOCAL_SAVE_KEY = "ninjago2012Save";
	
	public SaveDataFacade (Neuron parent, CreationParameters parameters) : base (parent, parameters)
	{
		Debug.Log ("Save Data Facade Initialised");

		// Registering in the constructor makes it reachable through
		// Facades<SaveDataFacade>.Instance before storage is read.
		Facades<SaveDataFacade>.Register (this);

		LoadFromStorage ();
	}
	

	public override void onMessage (Neuron messageItem, Neuron resultItem)
	{
		base.onMessage (messageItem, resultItem);
		
		string messageType = messageItem.getName ();
		switch (messageType)
		{
			// Load and save messages name their target through a node reference; other message
			// types are ignored.
			case "load":
				Load (messageItem.getNeuronRef ("node"));
				break;
			case "save":
				Save (messageItem.getNeuronRef ("node"));
				break;
			default:
				break;
		}
	}
	
    public bool Load(Neuron node)
	{
		LoadFromStorage();
		Neuron saveDataForNode;
		if(GetSaveNode(node, out saveDataForNode)) {
			node.merge(saveDataForNode);
			return true;
		}
		
		return false;
	}
	
	public bool Save(Neuron node)
	{
		Neuron saveDataForNode;
		if(GetSaveNode(node, out saveDataForNode)) {
			saveDataForNode.merge(node);
			SaveToStorage();
			return true;
		}
		
		return false;
	}
	
	public bool GetSaveNode(Neuron node, out Neuron saveDataForNode)
	{
		saveDataForNode = tryGetChild(node.getName());
		if(saveDataForNode == null) {
			Debug.LogWarning("Save data does not contain " + node.getName() + ": " + serialize());
			return false;
		}
		
		return true;
	}

	public void LoadFromStorage()
	{
		if (PlayerPrefs.HasKey (LOCAL_SAVE_KEY)) 
		{
			string data = GetLocalSaveData ();
			
			merge (data);
		}
	}
	
	public void SaveToStorage()
	{
		string data = serialize(Neuron.SerializationFormatting.Compact);
		PlayerPrefs.SetString (LOCAL_SAVE_KEY, data);
	}
	
	public static string GetLocalSaveData()
	{
		return PlayerPrefs.GetString (LOCAL_SAVE_KEY);
	}
	
	public static void ClearLocalSaveData()
	{
		PlayerPrefs.DeleteKey (LOCAL_SAVE_KEY);
	}
}
