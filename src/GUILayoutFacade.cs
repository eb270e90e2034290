using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorroNor;

/// <summary>
/// The root of the GUI: the screen's size, whether the GUI takes input, the messages to the input
/// buttons below an object, the buttons' ticks, and the screen docks shown for each location.
/// </summary>
public class GUILayoutFacade : Neuron
{
	public enum Message
	{
		Activate,
		Deactivate,
		Interactive,
		NonInteractive
	}

	public bool interactive = true;

	public GUILayoutFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<GUILayoutFacade>.Register(this);
	}

	public static void StaticInitialise()
	{
		NeuronFactoryStore.add<GUIScreenDock>("GUIScreenDock");
		NeuronFactoryStore.add<GUIObject>("GUIObject");
		NeuronFactoryStore.add<GUIInputButton>("GUIInputButton");
		NeuronFactoryStore.add<GUIVector2>("vector2");
	}

	public float ScreenWidth { get { return Screen.width; } }
	public float ScreenHeight { get { return Screen.height; } }

	/// <summary>Passes the message to every input button below the object. A button is only
	/// activated while it and every GUI object above it, up to its screen, are active.</summary>
	public void SendMessage(IGUIObject guiObject, Message message, object data)
	{
		List<Neuron> nodes = new List<Neuron>();
		((Neuron)guiObject).getAll(nodes);
		foreach (Neuron node in nodes)
		{
			if (!(node is GUIInputButton))
				continue;
			string name = message == Message.Activate ? (IsShown(node.getParent()) ? ACTIVATE_STRING : DEACTIVATE_STRING)
				: message == Message.Deactivate ? DEACTIVATE_STRING
				: message == Message.Interactive ? INTERACTIVE_STRING : NONINTERACTIVE_STRING;
			node.onMessage(Neuron.message(name), null);
		}
	}

	private static bool IsShown(Neuron node)
	{
		for (; node is IGUIObject; node = node.getParent())
			if (!((IGUIObject)node).active)
				return false;
		return true;
	}

	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		switch (messageItem.getName())
		{
			case INITIALISE_STRING:
				TorroNorBehaviour.RegisterTick(this);
				break;
			case TICK_STRING:
				List<Neuron> nodes = new List<Neuron>();
				getAll(nodes);
				foreach (Neuron node in nodes)
					if (node is GUIInputButton)
						node.onMessage(messageItem, resultItem);
				break;
			case "locationChange":
				GUIScreenDock next = Dock(messageItem.getText("to"));
				if (next == null || !next.overlay)
				{
					GUIScreenDock previous = Dock(messageItem.getText("from"));
					if (previous != null && previous != next)
						previous.active = false;
				}
				if (next != null)
					next.active = true;
				break;
		}
	}

	private static GUIScreenDock Dock(string location)
	{
		GameObject screen = location.Length == 0 ? null : GameObject.Find(location);
		GUIEd_Screen guiScreen = screen != null ? screen.GetComponent<GUIEd_Screen>() : null;
		return guiScreen != null ? guiScreen.dock : null;
	}
}

/// <summary>
/// The text style settings that GUITextStyle puts into its materials.
/// </summary>
public class GUIEd_TextStyle : MonoBehaviour
{
	public float edge = 0.5f;
	public float aascale = 0.1f;
	public float outline;
	public float outlinesize;
	public Color outlineColor = Color.black;
	public float glowx, glowy;
	public float glowstart, glowend;
	public Color glowColor = Color.black;
}

[Serializable]
public class FontPack
{
	public string name;
}

/// <summary>
/// The fonts that GUI text is set in.
/// </summary>
public static class GUIFont
{
	public static int size;
	public static FontPack[] fonts = new FontPack[0];

	public static void StaticInitialise(int fontSize, FontPack[] fontPacks)
	{
		size = fontSize;
		fonts = fontPacks ?? new FontPack[0];
	}
}

/// <summary>
/// A list that GUI code adds to, removes from and walks.
/// </summary>
public class BetterList<T> : IEnumerable<T>
{
	private List<T> _items;

	public BetterList(int capacity)
	{
		_items = new List<T>(capacity);
	}

	public int Count { get { return _items.Count; } }
	public T this[int index] { get { return _items[index]; } }
	public void Add(T item) { _items.Add(item); }
	public bool Remove(T item) { return _items.Remove(item); }
	public void RemoveAt(int index) { _items.RemoveAt(index); }
	public IEnumerator<T> GetEnumerator() { return _items.GetEnumerator(); }
	IEnumerator IEnumerable.GetEnumerator() { return _items.GetEnumerator(); }
}

/// <summary>
/// Localised strings, from the provider it was given.
/// </summary>
public class LocalisationFacade : Neuron
{
	public static ILocalisationProvider provider;

	public LocalisationFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<LocalisationFacade>.Register(this);
	}

	public static void StaticInitialise(ILocalisationProvider localisationProvider)
	{
		NeuronFactoryStore.add<LocalisationFacade>("LocalisationFacade");
		provider = localisationProvider;
	}
}
