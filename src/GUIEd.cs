using System;
using System.Collections.Generic;
using System.Security;
using UnityEngine;
using TorroNor;

/// <summary>
/// A screen of the GUI: its dock under the layout facade is made on Awake, active as isActive says.
/// </summary>
public class GUIEd_Screen : MonoBehaviour
{
	public bool isActive;
	public bool interactive = true;
	public string localisationRoot = string.Empty;
	public bool overlay;
	public bool modal;
	public bool solo;

	private GUIScreenDock _dock;

	public GUIScreenDock dock
	{
		get
		{
			if (_dock == null)
			{
				_dock = (GUIScreenDock)Neuron.generate("<GUIScreenDock name=\"" + SecurityElement.Escape(name) + "\"/>", this);
				Facades<GUILayoutFacade>.Instance.add(_dock);
				_dock.active = isActive;
			}
			return _dock;
		}
	}

	private void Awake()
	{
		GUIScreenDock made = dock;
	}
}

/// <summary>
/// A message sent to a target object by a button: with the signal's own argument when it has one,
/// else with the sending object.
/// </summary>
[Serializable]
public class GUISignal
{
	public GameObject target;
	public string message;
	public string argument;
}

[Serializable]
public class GUISignals
{
	public GUISignal[] signals = new GUISignal[0];

	public void SendSignals(GUIEd_Object sender)
	{
		foreach (GUISignal signal in signals)
			signal.target.SendMessage(signal.message, string.IsNullOrEmpty(signal.argument) ? (object)sender : signal.argument);
	}
}

/// <summary>
/// A GUI element: its GUIObject node is made under the node of the nearest GUI parent, with a
/// GUIInputButton child when it takes input. rect gives its offsets from the parent's top left and
/// its size, in screen pixels.
/// </summary>
public class GUIEd_Object : MonoBehaviour
{
	public delegate void ButtonEvent();

	public Rect rect = new Rect(0, 0, 100, 40);
	public bool takesInput;
	/// <summary>Synapse children of the input button, as XML (onPress, onRelease, onOver, onLeave, onHeld).</summary>
	public string synapses = string.Empty;

	public GUIEd_Object onPressState, onReleaseState, onHeldState, onOverState, onLeaveState;
	public GUISignals onPressSignals, onReleaseSignals, onHeldSignals, onOverSignals, onLeaveSignals;

	public ButtonEvent OnPress = delegate { };
	public ButtonEvent OnRelease = delegate { };
	public ButtonEvent OnMouseOver = delegate { };
	public ButtonEvent OnMouseOut = delegate { };
	public ButtonEvent OnMouseHeld = delegate { };

	public Color topLeft = Color.white, topRight = Color.white, bottomLeft = Color.white, bottomRight = Color.white;
	public bool isVisible = true;
	public float imageScale = 1;
	public string state = string.Empty;

	private GUIObject _guiObject;
	private Vector3 _startPosition;
	private bool _started;

	public GUIObject _object
	{
		get
		{
			if (_guiObject == null)
				Create();
			return _guiObject;
		}
	}

	/// <summary>The object's place in the scene, as "Screen/Parent/Name".</summary>
	public string path
	{
		get
		{
			string result = name;
			for (Transform t = transform.parent; t != null; t = t.parent)
				result = t.name + "/" + result;
			return result;
		}
	}

	public Texture2D texture
	{
		get { return _object.imageData.material.mainTexture as Texture2D; }
		set { _object.imageData.material.mainTexture = value; }
	}

	private void Awake()
	{
		GUIObject made = _object;
		RecordStart();
	}

	private void RecordStart()
	{
		if (_started)
			return;
		_started = true;
		_startPosition = transform.localPosition;
	}

	private void Create()
	{
		Neuron parent = null;
		for (Transform t = transform.parent; t != null && parent == null; t = t.parent)
		{
			GUIEd_Object guiParent = t.GetComponent<GUIEd_Object>();
			GUIEd_Screen screen = t.GetComponent<GUIEd_Screen>();
			parent = guiParent != null ? (Neuron)guiParent._object : screen != null ? screen.dock : null;
		}
		_guiObject = (GUIObject)Neuron.generate("<GUIObject name=\"" + SecurityElement.Escape(name) + "\"/>", this);
		(parent ?? Facades<GUILayoutFacade>.Instance).add(_guiObject);
		if (takesInput)
			((GUIInputButton)_guiObject.add("<GUIInputButton name=\"input\">" + synapses + "</GUIInputButton>")).SetEditorObject(this);
		_guiObject.active = true;
		_guiObject.initialised = true;
	}

	public void ResetPos()
	{
		RecordStart();
		transform.localPosition = _startPosition;
	}

	public void Slide(Slider.SlideMode mode, float x, float y, float time)
	{
		RecordStart();
		Slider slider = GetComponent<Slider>() ?? gameObject.AddComponent<Slider>();
		slider.Init(mode, x, y, time);
	}

	/// <summary>Applies imageScale to the object's size on screen.</summary>
	public void PollImageProperties()
	{
		transform.localScale = Vector3.one * imageScale;
	}

	public void ObjectStateChanged(string newState)
	{
		state = newState;
	}
}

/// <summary>
/// Local bounds of a GUI object: offsets from the anchored parent edges, and a size.
/// </summary>
public class GUIRect
{
	public float xoffset, yoffset, width, height;
}

public class GUIAnchor : IGUIAnchor
{
	public enum LockAspect
	{
		None,
		Width,
		Height
	}

	public bool left { get; set; }
	public bool top { get; set; }
	public bool bottom { get; set; }
	public bool right { get; set; }
	public bool horizontal { get; set; }
	public bool vertical { get; set; }
	public float lockratio { get; set; }
	public LockAspect lockaspect { get; set; }
	public AnchorMode anchorModeH { get; set; }
	public AnchorMode anchorModeV { get; set; }

	public GUIAnchor()
	{
		left = true;
		top = true;
		lockratio = 1;
	}
}

/// <summary>
/// The image a GUI object shows, through a material of its own.
/// </summary>
public class GUIImageData
{
	public Material material;
}

/// <summary>
/// The node of a GUI element: text, visibility, colours through the element's vertex colours, and
/// screen bounds worked out from the parent's, the offsets and the anchor.
/// </summary>
public class GUIObject : Neuron, IGUIObject
{
	private GUIEd_Object _monoObject;
	private GUIRect _bounds = new GUIRect();
	private GUIAnchor _anchor = new GUIAnchor();
	private GUIImageData _imageData = new GUIImageData();
	private bool _active = true;
	private bool _interactive = true;

	public string guiText = string.Empty;
	public bool visible = true;
	public bool initialised;

	public GUIObject(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		_monoObject = parameters.param as GUIEd_Object;
		_imageData.material = new Material(Shader.Find("Custom/VertexColorUnlit"));
		_imageData.material.name = getName();
		Refresh(false);
	}

	public GUIEd_Object monoObject { get { return _monoObject; } }
	public GameObject gameObject { get { return _monoObject.gameObject; } }
	public GUIImageData imageData { get { return _imageData; } }
	public GUIRect bounds { get { return _bounds; } }
	public GUIAnchor anchor { get { return _anchor; } }
	IGUIAnchor IGUIObject.anchor { get { return _anchor; } }
	public IGUIObject uiGroup { get { return getParent() as IGUIObject; } }
	public float depth { get { return gameObject.transform.position.z; } }

	public float alpha
	{
		get { return new GUIVertexColours(_monoObject).alpha; }
		set { new GUIVertexColours(_monoObject).alpha = value; }
	}

	/// <summary>One colour on every corner; each corner keeps its alpha.</summary>
	public Color uniformColor
	{
		get { return _monoObject.topLeft; }
		set
		{
			GUIVertexColours colours = new GUIVertexColours(_monoObject);
			float a = colours.alpha;
			colours.topLeft = colours.topRight = colours.bottomLeft = colours.bottomRight = value;
			colours.alpha = a;
		}
	}

	public bool active
	{
		get { return _active; }
		set
		{
			_active = value;
			Facades<GUILayoutFacade>.Instance.SendMessage(this, value ? GUILayoutFacade.Message.Activate : GUILayoutFacade.Message.Deactivate, null);
		}
	}

	public bool interactive
	{
		get { return _interactive; }
		set
		{
			_interactive = value;
			Facades<GUILayoutFacade>.Instance.SendMessage(this, value ? GUILayoutFacade.Message.Interactive : GUILayoutFacade.Message.NonInteractive, null);
		}
	}

	public Rect screenBounds
	{
		get
		{
			IGUIObject group = uiGroup;
			Rect parent = group != null ? group.screenBounds : new Rect(0, 0, Screen.width, Screen.height);
			float x = _anchor.right && !_anchor.left ? parent.xMax - _bounds.xoffset - _bounds.width : parent.x + _bounds.xoffset;
			float y = _anchor.bottom && !_anchor.top ? parent.yMax - _bounds.yoffset - _bounds.height : parent.y + _bounds.yoffset;
			return new Rect(x, y, _bounds.width, _bounds.height);
		}
	}

	public Rect GetNormalizedScreenRect(ScreenSpace screenSpace)
	{
		Rect r = screenBounds;
		float w = Facades<GUILayoutFacade>.Instance.ScreenWidth, h = Facades<GUILayoutFacade>.Instance.ScreenHeight;
		Rect n = new Rect(r.x / w, r.y / h, r.width / w, r.height / h);
		if (screenSpace == ScreenSpace.BLOrigin)
			n = new Rect(n.x, 1 - n.y, n.width, -n.height);
		return n;
	}

	/// <summary>Takes the element's rect again, and its GUI children's when asked.</summary>
	public void Refresh(bool children)
	{
		if (_monoObject != null)
		{
			_bounds.xoffset = _monoObject.rect.x;
			_bounds.yoffset = _monoObject.rect.y;
			_bounds.width = _monoObject.rect.width;
			_bounds.height = _monoObject.rect.height;
		}
		if (!children)
			return;
		List<Neuron> nodes = new List<Neuron>();
		getChildren(nodes);
		foreach (Neuron node in nodes)
			if (node is GUIObject)
				((GUIObject)node).Refresh(true);
	}

	public static GUIObject Find(string name)
	{
		return Find(name, null);
	}

	/// <summary>The first GUI object of that name below the root, or below the layout facade.</summary>
	public static GUIObject Find(string name, Neuron root)
	{
		List<Neuron> nodes = new List<Neuron>();
		(root ?? Facades<GUILayoutFacade>.Instance).getAll(nodes);
		return (GUIObject)nodes.Find(n => n is GUIObject && n.getName() == name);
	}
}
