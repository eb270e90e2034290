/*
 * On Awake, registers node types with the neuron factory by name, then SaveDataFacade. Subclasses
 * can override BindApplicationNeurons to add more types; an override that skips the base call
 * loses all of the base registrations.
 */
using UnityEngine;
using TorroNor;
using DtUplink;

public class TorroNorApplicationBinder : MonoBehaviour 
{
	private void Awake()
	{
		BindApplicationNeurons();
	}

	virtual protected void BindApplicationNeurons()
	{
        StaticInitialise();
        if (Debug.isDebugBuild)
            Debug.Log("Base application Neurons added to Neuron Factory");
        NeuronFactoryStore.add<SaveDataFacade>("SaveDataFacade");
    }

    public static void StaticInitialise()
    {
        
        // Both node and Neuron create plain Neuron nodes. The calls at the end let those types
        // register their own names, such as build_number.
        NeuronFactoryStore.add<Neuron>("node");
        NeuronFactoryStore.add<Neuron>("Neuron");
        NeuronFactoryStore.add<EncryptedNeuron>("EncryptedNeuron");
        NeuronFactoryStore.add<TimelineNeuron>("Timeline");
        NeuronFactoryStore.add<Synapse>("synapse");
        NeuronFactoryStore.add<Sequence>("sequence");
        NeuronFactoryStore.add<Relay>("relay");
        NeuronFactoryStore.add<TorroNorRoot>("root");
        NeuronFactoryStore.add<XMLLoader>("xml");
        NeuronFactoryStore.add<UplinkFacade>("UplinkFacade");
        NeuronFactoryStore.add<GUILayoutFacade>("GUILayoutFacade");
        NeuronFactoryStore.add<GUIRenderFacade>("GUIRenderFacade");
        NeuronFactoryStore.add<TimelineCarousel>("TimelineCarousel");
        NeuronFactoryStore.add<VectorNeuron>("vector4");
        NeuronFactoryStore.add<TransformNeuron>("transform");
        NeuronFactoryStore.add<SignalProcessorNeuron>("proc");
        BuildNumberWeb.StaticInitialise();
        LocalisationFacade.StaticInitialise(null);
        GUILayoutFacade.StaticInitialise();
        GUIRenderFacade.StaticInitialise();
        TrackingFacade.StaticInitialise();
    }
}
