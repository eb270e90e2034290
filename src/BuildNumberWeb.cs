/*
 * Creates a node that passes its Text to the hosting web page's SetBuildNumber function, and logs
 * its path first in debug builds.
 */
using TorroNor;
using UnityEngine;

public class BuildNumberWeb : Neuron
{
    public BuildNumberWeb(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
        if(Debug.isDebugBuild)
            Debug.Log(getPath() + " " + Text);
        Application.ExternalCall("SetBuildNumber", Text);
	}

    public static void StaticInitialise()
    {
        NeuronFactoryStore.add<BuildNumberWeb>("build_number");
    }
}
