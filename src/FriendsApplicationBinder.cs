/*
 * Registers the game's neuron types with the factory store under string names and sets up fonts; a
 * scene-side initialiser then starts the flow and fires the game scene loader.
 */
using UnityEngine;

using TorroNor;

public class FriendsApplicationBinder: TorroNorApplicationBinder
{
	public FontPack[] fonts;
	
	protected override void BindApplicationNeurons ()
	{
		// The base registrations run first, and the names below are added after them.
		base.BindApplicationNeurons();
		
		NeuronFactoryStore.add<GameItemFacade>("GameItemFacade");
		NeuronFactoryStore.add<GameDataFacade>("GameDataFacade");
		NeuronFactoryStore.add<PlayerDataFacade>("PlayerDataFacade");
		NeuronFactoryStore.add<SaveDataFacade>("SaveDataFacade");
		NeuronFactoryStore.add<AudioFacade>("AudioFacade");
		
		NeuronFactoryStore.add<AvatarFacade>("AvatarFacade");
		NeuronFactoryStore.add<ApparelItem>("ApparelItem");
		NeuronFactoryStore.add<AvatarItem>("AvatarItem");
		
		NeuronFactoryStore.add<ColorNeuron>("color");

		NeuronFactoryStore.add<UserAccountFacade>("UserAccountFacade");
					
		Debug.Log("Friends application Neurons added to Neuron Factory");
		
		GUIFont.StaticInitialise (-1, fonts);
	}
}

public class FriendsSceneInitialise: MonoBehaviour
{
	public void Initialise ()
	{
		FlowLoader flowLoader = GetComponent<FlowLoader>();
		flowLoader.Initialise();
		
		// The GUI layout facade becomes a location-change target before SetStartLocation runs, so
		// it can receive the first location change.
		Facades<FlowFacade>.Instance.AddLocationChangeTarget(Facades<GUILayoutFacade>.Instance);
		
		Debug.Log ("Starting Flow");
		if(flowLoader != null)
		{
			flowLoader.SetStartLocation();
		}
		
		
		
		// try to find a launcher from the game scene, and launch it if so
		GameObject launcher = GameObject.Find("Game Scene Loader");
		// Without this object the flow still starts, but no game scene is loaded.
		if(launcher == null) {
			Debug.LogError("No 'Game Scene Loader' object, Cannot Load Game Scene.");
			return;
		}
		
		Debug.Log ("Loading Game Scene");
		
		// Loading is triggered by calling Send on the loader's SendSignalsByCode component.
		SendSignalsByCode s = launcher.GetComponent<SendSignalsByCode>();
		s.Send();		
	}
}
