using System.Collections.Generic;
using UnityEngine;
using TorroNor;

/// <summary>
/// The screen flow: its link children name the location each link leads to. Following a link tells
/// the location-change targets, then sends OnLocationChange(from location, link) to the scene object
/// named like the new location.
/// </summary>
public class FlowFacade : Neuron
{
	private List<Neuron> _targets = new List<Neuron>();

	public FlowFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		CurrentLocation = string.Empty;
		Facades<FlowFacade>.Register(this);
	}

	public string CurrentLocation { get; private set; }

	/// <summary>Each target is sent a locationChange message with "from" and "to" before the screen is told.</summary>
	public void AddLocationChangeTarget(Neuron target)
	{
		_targets.Add(target);
	}

	public void FollowLink(string link)
	{
		List<Neuron> links = new List<Neuron>();
		getChildren("link", links);
		Neuron found = links.Find(l => l.getName() == link);
		if (found == null)
		{
			Debug.LogWarning("FlowFacade: no link '" + link + "' from " + CurrentLocation);
			return;
		}
		string from = CurrentLocation;
		CurrentLocation = found.Text;
		Debug.Log("Flow: " + from + " -> " + CurrentLocation + " by '" + link + "'");
		Neuron change = message("locationChange");
		change.setValue("from", from);
		change.setValue("to", CurrentLocation);
		foreach (Neuron target in _targets.ToArray())
			target.onMessage(change, null);
		GameObject screen = GameObject.Find(CurrentLocation);
		if (screen != null)
			screen.SendMessage("OnLocationChange", new string[] { from, link }, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>"followLink" with a "link" argument follows that link, so a synapse can.</summary>
	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		if (messageItem.getName() == "followLink")
			FollowLink(messageItem.getText("link"));
	}
}

/// <summary>
/// Sets the flow up from the flow data in Resources and enters its start location.
/// </summary>
public class FlowLoader : MonoBehaviour
{
	public string flowXml = "flow";

	private FlowFacade _flow;

	public void Initialise()
	{
		if (_flow != null)
			return;
		NeuronFactoryStore.add<FlowFacade>("FlowFacade");
		_flow = (FlowFacade)Facades<TorroNorRoot>.Instance.add(((TextAsset)Resources.Load(flowXml)).text);
	}

	/// <summary>The data's "Start" link leads to the start location.</summary>
	public void SetStartLocation()
	{
		_flow.FollowLink("Start");
	}
}

/// <summary>
/// Sends its configured signals when told to, from code rather than from a button.
/// </summary>
public class SendSignalsByCode : MonoBehaviour
{
	public GUISignals signals = new GUISignals();

	public void Send()
	{
		signals.SendSignals(GetComponent<GUIEd_Object>());
	}
}
