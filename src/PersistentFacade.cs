/*
 * Base for neurons that load and save themselves through the registered save data facade, which
 * matches stored data by the neuron's name.
 */
using TorroNor;
using UnityEngine;

public abstract class PersistentFacade : Neuron
{
	public PersistentFacade (Neuron parent, CreationParameters parameters) : base (parent, parameters)
	{
	}
	
	
	public void Load ()
	{
		Debug.Log (getName () + " Load");
		Facades<SaveDataFacade>.Instance.Load (this);
	}
	
	
	public void Save ()
	{
		Debug.Log (getName () + " Save");
		Facades<SaveDataFacade>.Instance.Save (this);
	}
}
