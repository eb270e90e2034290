using System.Collections.Generic;
using UnityEngine;
using TorroNor;

/// <summary>
/// One registered facade per type, reached from anywhere; the last one registered wins.
/// </summary>
public static class Facades<T> where T : class
{
	public static T Instance { get; private set; }

	public static void Register(T facade)
	{
		Instance = facade;
	}
}

/// <summary>
/// A node with default properties.
/// </summary>
public class NeuronEx : Neuron
{
	public NeuronEx(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}

	/// <summary>Gives the property its default value when the node does not have it yet.</summary>
	public void VerifyProperty(string name, bool defaultValue)
	{
		if (tryGetChild(name) == null)
			setValue(name, defaultValue);
	}
}

/// <summary>
/// Sends its value as a message, with its children as the arguments, to the node it refers to.
/// </summary>
public class Synapse : Neuron
{
	public Synapse(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}

	public void Send()
	{
		Neuron target = NeuronRef;
		if (target == null)
		{
			Debug.LogWarning(getPath() + ": the synapse has no target");
			return;
		}
		Neuron messageItem = message(Text);
		messageItem.merge(this);
		target.onMessage(messageItem, null);
	}
}

namespace TorroNor
{
	/// <summary>
	/// The top of the game's node tree; it registers itself before its children are built, so
	/// they can read the configuration above them while they are made.
	/// </summary>
	public class TorroNorRoot : Neuron
	{
		public TorroNorRoot(Neuron parent, CreationParameters parameters) : base(parent, parameters, false)
		{
			Facades<TorroNorRoot>.Register(this);
			build(parameters);
		}
	}

	/// <summary>
	/// On initialise, loads the Resources XML file that its value names into its parent, then tells
	/// the parent xmlLoadComplete.
	/// </summary>
	public class XMLLoader : Neuron
	{
		public XMLLoader(Neuron parent, CreationParameters parameters) : base(parent, parameters)
		{
		}

		public override void onMessage(Neuron messageItem, Neuron resultItem)
		{
			if (messageItem.getName() != INITIALISE_STRING)
				return;
			TextAsset asset = Resources.Load(Text) as TextAsset;
			if (asset == null)
			{
				Debug.LogError(getPath() + ": could not load " + Text);
				return;
			}
			OnXMLLoadComplete onComplete = OnLoadComplete;
			onComplete(getParent(), PreprocessXML(asset.text));
		}

		private static void OnLoadComplete(Neuron parent, string xml)
		{
			List<Neuron> loaded = new List<Neuron>();
			Neuron.generate(xml).getChildren(loaded);
			foreach (Neuron neuron in loaded)
				parent.add(neuron);
			parent.onMessage(message("xmlLoadComplete"), null);
		}

		/// <summary>Drops a byte order mark and an XML declaration, and the white space around.</summary>
		public static string PreprocessXML(string xml)
		{
			xml = xml.Trim().TrimStart('\uFEFF');
			if (xml.StartsWith("<?xml"))
				xml = xml.Substring(xml.IndexOf("?>") + 2);
			return xml.Trim();
		}
	}

	/// <summary>
	/// Boots the node tree: after the binder on the same object has registered the tags, loads the
	/// root XML from Resources and initialises every node; at Start has Initialise called on the
	/// object's scripts; each frame sends a tick to the nodes that asked for one.
	/// </summary>
	public class TorroNorBehaviour : MonoBehaviour
	{
		public string rootXml = "root";

		public static bool IsLoadFinished { get; private set; }

		private static List<Neuron> _tickTargets = new List<Neuron>();

		public static void RegisterTick(Neuron target)
		{
			if (!_tickTargets.Contains(target))
				_tickTargets.Add(target);
		}

		private void Awake()
		{
			IsLoadFinished = false;
			_tickTargets.Clear();
			TextAsset asset = Resources.Load(rootXml) as TextAsset;
			List<Neuron> nodes = new List<Neuron>();
			Neuron.generate(XMLLoader.PreprocessXML(asset.text)).getAll(nodes);
			Neuron initialise = Neuron.message(Neuron.INITIALISE_STRING);
			foreach (Neuron node in nodes)
				node.onMessage(initialise, null);
			IsLoadFinished = true;
		}

		private void Start()
		{
			SendMessage("Initialise", SendMessageOptions.DontRequireReceiver);
		}

		private void Update()
		{
			Neuron tick = Neuron.message(Neuron.TICK_STRING);
			foreach (Neuron target in _tickTargets.ToArray())
				target.onMessage(tick, null);
		}
	}

	// Registered in TorroNorApplicationBinder; nothing calls more than their constructors, so they
	// behave as plain nodes.

	public class EncryptedNeuron : Neuron
	{
		public EncryptedNeuron(Neuron parent, CreationParameters parameters) : base(parent, parameters) { }
	}

	public class TimelineNeuron : Neuron
	{
		public TimelineNeuron(Neuron parent, CreationParameters parameters) : base(parent, parameters) { }
	}

	public class Sequence : Neuron
	{
		public Sequence(Neuron parent, CreationParameters parameters) : base(parent, parameters) { }
	}

	public class Relay : Neuron
	{
		public Relay(Neuron parent, CreationParameters parameters) : base(parent, parameters) { }
	}

	public class VectorNeuron : Neuron
	{
		public VectorNeuron(Neuron parent, CreationParameters parameters) : base(parent, parameters) { }
	}

	public class TransformNeuron : Neuron
	{
		public TransformNeuron(Neuron parent, CreationParameters parameters) : base(parent, parameters) { }
	}

	public class SignalProcessorNeuron : Neuron
	{
		public SignalProcessorNeuron(Neuron parent, CreationParameters parameters) : base(parent, parameters) { }
	}

	public class TimelineCarousel : Neuron
	{
		public TimelineCarousel(Neuron parent, CreationParameters parameters) : base(parent, parameters) { }
	}

	/// <summary>Named by GUIVector2's using alias; it holds nothing that is called.</summary>
	public static class Math
	{
	}
}

namespace DtUplink
{
	public class UplinkFacade : Neuron
	{
		public UplinkFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters) { }
	}
}
