using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml;
using UnityEngine;

namespace TorroNor
{
	/// <summary>
	/// What a node is built from: its XML element, and whatever its creator hands in.
	/// </summary>
	public class CreationParameters
	{
		public object param;
		internal XmlElement xml;

		public CreationParameters(XmlElement xml, object param = null)
		{
			this.xml = xml;
			this.param = param;
		}
	}

	/// <summary>
	/// Maps XML tags to node classes. An unknown tag gives a plain Neuron.
	/// </summary>
	public static class NeuronFactoryStore
	{
		private static Dictionary<string, ConstructorInfo> _types = new Dictionary<string, ConstructorInfo>();

		public static void add<T>(string tag) where T : Neuron
		{
			_types[tag] = typeof(T).GetConstructor(new Type[] { typeof(Neuron), typeof(CreationParameters) });
		}

		internal static Neuron create(Neuron parent, CreationParameters parameters)
		{
			ConstructorInfo constructor;
			if (!_types.TryGetValue(parameters.xml.Name, out constructor))
				return new Neuron(parent, parameters);
			try
			{
				return (Neuron)constructor.Invoke(new object[] { parent, parameters });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}

	/// <summary>
	/// The text value of a node, read as a string, a whole number, a flag or a number.
	/// </summary>
	public class NeuronValue
	{
		private string _value = string.Empty;

		public string String
		{
			get { return _value; }
			set { _value = value ?? string.Empty; }
		}

		public int Int
		{
			get { return (int)getNumber(); }
			set { _value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public bool Bool
		{
			get { return _value.Trim().ToLowerInvariant() == "true" || _value.Trim() == "1"; }
			set { _value = value ? "True" : "False"; }
		}

		public float getNumber()
		{
			float number;
			float.TryParse(_value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
			return number;
		}
	}

	/// <summary>
	/// A named node with a type tag, a text value, ordered children and a parent, built from XML:
	/// the tag picks the class, the name attribute names it, other attributes become child nodes
	/// holding their values, the text is its value and child elements are its children. A "ref"
	/// attribute holds the path of the node this one refers to.
	/// </summary>
	public class Neuron
	{
		public const string INITIALISE_STRING = "initialise";
		public const string ENABLED_STRING = "enabled";
		public const string TICK_STRING = "tick";
		public const string ACTIVATE_STRING = "activate";
		public const string DEACTIVATE_STRING = "deactivate";
		public const string INTERACTIVE_STRING = "interactive";
		public const string NONINTERACTIVE_STRING = "noninteractive";

		public enum SerializationFormatting
		{
			Indented,
			Compact
		}

		private string _name;
		private string _tag;
		private string _refPath;
		private Neuron _ref;
		private Neuron _parent;
		private NeuronValue _value = new NeuronValue();
		private List<Neuron> _children = new List<Neuron>();

		public Neuron(Neuron parent, CreationParameters parameters) : this(parent, parameters, true)
		{
		}

		/// <summary>A node that builds its children later, once its own constructor has run.</summary>
		protected Neuron(Neuron parent, CreationParameters parameters, bool buildNow)
		{
			_parent = parent;
			if (buildNow)
				build(parameters);
		}

		protected void build(CreationParameters parameters)
		{
			XmlElement xml = parameters.xml;
			_tag = xml.Name;
			_name = xml.HasAttribute("name") ? xml.GetAttribute("name") : _tag;
			foreach (XmlAttribute attribute in xml.Attributes)
			{
				if (attribute.Name == "ref")
					_refPath = attribute.Value;
				else if (attribute.Name != "name")
					_children.Add(new Neuron(this, new CreationParameters(Element("node", attribute.Name, attribute.Value))));
			}
			foreach (XmlNode node in xml.ChildNodes)
				if (node is XmlElement)
					_children.Add(NeuronFactoryStore.create(this, new CreationParameters((XmlElement)node, parameters.param)));
			_value.String = textOf(xml);
		}

		private static string textOf(XmlElement xml)
		{
			string text = string.Empty;
			foreach (XmlNode node in xml.ChildNodes)
				if (node is XmlText || node is XmlCDataSection)
					text += node.Value;
			return text.Trim();
		}

		#region names and values

		public string name { get { return _name; } }

		public string getName() { return _name; }

		public Neuron getParent() { return _parent; }

		/// <summary>The names from the top of the tree down to this node, as "/a/b/c".</summary>
		public string getPath()
		{
			return _parent == null ? string.Empty : _parent.getPath() + "/" + _name;
		}

		public NeuronValue Value { get { return _value; } }

		public NeuronValue getValue() { return _value; }

		public string Text { get { return _value.String; } }

		public float Number { get { return _value.getNumber(); } }

		public bool Boolean { get { return _value.Bool; } }

		public float getNumber(string path)
		{
			Neuron n = tryGetNeuron(path);
			return n == null ? 0 : n.Number;
		}

		public string getText(string path)
		{
			Neuron n = tryGetNeuron(path);
			return n == null ? string.Empty : n.Text;
		}

		public bool getBoolean(string path)
		{
			Neuron n = tryGetNeuron(path);
			return n != null && n.Boolean;
		}

		public void setValue(string path, float value) { setValue(path, value.ToString("R", CultureInfo.InvariantCulture)); }

		public void setValue(string path, bool value) { setValue(path, value ? "True" : "False"); }

		/// <summary>Creates the node when it is missing, then tells this node what changed.</summary>
		public void setValue(string path, string value)
		{
			Neuron n = this;
			foreach (string part in path.Split('/'))
				n = n.getChild(part, true);
			n._value.String = value;
			onChange(path);
		}

		#endregion

		#region children and paths

		public Neuron getChild(string name)
		{
			Neuron child = tryGetChild(name);
			if (child == null)
				Debug.LogError(getPath() + " has no child " + name);
			return child;
		}

		public Neuron getChild(string name, bool create)
		{
			Neuron child = tryGetChild(name);
			if (child == null && create)
				child = add(new Neuron(this, new CreationParameters(Element("node", name, string.Empty))));
			return child;
		}

		public Neuron tryGetChild(string name)
		{
			return _children.Find(c => c._name == name);
		}

		public Neuron getNeuron(string path)
		{
			Neuron n = tryGetNeuron(path);
			if (n == null)
				Debug.LogError(getPath() + " has no node at " + path);
			return n;
		}

		/// <summary>A node by a path of names from here; a leading "/" starts at the top of the tree
		/// and ".." goes to the parent.</summary>
		public Neuron tryGetNeuron(string path)
		{
			Neuron n = path.StartsWith("/") ? top : this;
			foreach (string part in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				n = part == ".." ? n._parent : n.tryGetChild(part);
				if (n == null)
					return null;
			}
			return n;
		}

		private Neuron top { get { return _parent == null ? this : _parent.top; } }

		public void getChildren(List<Neuron> children)
		{
			children.AddRange(_children);
		}

		public void getChildren(string tag, List<Neuron> children)
		{
			children.AddRange(_children.FindAll(c => c._tag == tag));
		}

		internal void getAll(List<Neuron> nodes)
		{
			nodes.Add(this);
			foreach (Neuron child in _children)
				child.getAll(nodes);
		}

		public Neuron add(string xml)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			return add(NeuronFactoryStore.create(this, new CreationParameters(document.DocumentElement)));
		}

		public Neuron add(Neuron neuron)
		{
			if (neuron._parent != null && neuron._parent != this)
				neuron._parent._children.Remove(neuron);
			neuron._parent = this;
			_children.Add(neuron);
			return neuron;
		}

		public Neuron addChild(string tag, string name, string value)
		{
			return add(NeuronFactoryStore.create(this, new CreationParameters(Element(tag, name, value))));
		}

		public static Neuron generate(string xml)
		{
			return generate(xml, null);
		}

		public static Neuron generate(string xml, object param)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			return NeuronFactoryStore.create(null, new CreationParameters(document.DocumentElement, param));
		}

		private static XmlElement Element(string tag, string name, string value)
		{
			XmlElement element = new XmlDocument().CreateElement(tag);
			element.SetAttribute("name", name);
			element.InnerText = value;
			return element;
		}

		#endregion

		#region references

		/// <summary>The node this one refers to, found by its path when first asked for.</summary>
		public Neuron NeuronRef
		{
			get
			{
				if (_ref == null && !string.IsNullOrEmpty(_refPath))
					_ref = (_refPath.StartsWith("/") || _parent == null ? this : _parent).tryGetNeuron(_refPath);
				return _ref;
			}
			set { _ref = value; }
		}

		public Neuron getNeuronRef(string child)
		{
			Neuron n = getChild(child);
			return n == null ? null : n.NeuronRef;
		}

		/// <summary>The referred node's number, or this node's own when it refers to none.</summary>
		public bool GetRefValue(out float value)
		{
			Neuron n = NeuronRef ?? this;
			value = n.Number;
			return n != this;
		}

		#endregion

		#region merge and serialize

		/// <summary>Adds what the XML has and this node lacks; existing values are kept.</summary>
		public void merge(string xml)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			merge(document.DocumentElement);
		}

		private void merge(XmlElement xml)
		{
			foreach (XmlAttribute attribute in xml.Attributes)
				if (attribute.Name != "name" && attribute.Name != "ref" && tryGetChild(attribute.Name) == null)
					getChild(attribute.Name, true)._value.String = attribute.Value;
			foreach (XmlNode node in xml.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if (element == null)
					continue;
				Neuron existing = tryGetChild(element.HasAttribute("name") ? element.GetAttribute("name") : element.Name);
				if (existing != null)
					existing.merge(element);
				else
					add(NeuronFactoryStore.create(this, new CreationParameters(element)));
			}
			if (_value.String.Length == 0)
				_value.String = textOf(xml);
		}

		/// <summary>Copies the source's value and children over this node's, adding what is missing.</summary>
		public void merge(Neuron source)
		{
			_value.String = source._value.String;
			foreach (Neuron child in source._children)
			{
				Neuron existing = tryGetChild(child._name);
				if (existing != null)
					existing.merge(child);
				else
					add(child.serialize()).copyRefs(child);
			}
		}

		/// <summary>A copy refers to the nodes its source refers to, wherever the copy now stands.</summary>
		private void copyRefs(Neuron source)
		{
			if (source.NeuronRef != null)
				_ref = source.NeuronRef;
			foreach (Neuron child in _children)
			{
				Neuron sourceChild = source.tryGetChild(child._name);
				if (sourceChild != null)
					child.copyRefs(sourceChild);
			}
		}

		public string serialize()
		{
			return serialize(SerializationFormatting.Indented);
		}

		/// <summary>XML that generate and merge read back into the same classes, names and values.</summary>
		public string serialize(SerializationFormatting formatting)
		{
			XmlDocument document = new XmlDocument();
			document.AppendChild(toXml(document));
			if (formatting == SerializationFormatting.Compact)
				return document.OuterXml;
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
			using (XmlWriter writer = XmlWriter.Create(text, settings))
				document.Save(writer);
			return text.ToString();
		}

		private XmlElement toXml(XmlDocument document)
		{
			XmlElement element = document.CreateElement(_tag);
			if (_name != _tag)
				element.SetAttribute("name", _name);
			if (_ref != null)
				element.SetAttribute("ref", _ref.getPath());
			else if (!string.IsNullOrEmpty(_refPath))
				element.SetAttribute("ref", _refPath);
			if (_value.String.Length > 0)
				element.AppendChild(document.CreateTextNode(_value.String));
			foreach (Neuron child in _children)
			{
				if (child.isAttribute && !element.HasAttribute(child._name))
					element.SetAttribute(child._name, child._value.String);
				else
					element.AppendChild(child.toXml(document));
			}
			return element;
		}

		private bool isAttribute
		{
			get
			{
				if (GetType() != typeof(Neuron) || _children.Count > 0 || _ref != null || !string.IsNullOrEmpty(_refPath))
					return false;
				if (_name == "name" || _name == "ref" || (_tag != "node" && _tag != _name))
					return false;
				try { XmlConvert.VerifyName(_name); return true; }
				catch (XmlException) { return false; }
			}
		}

		#endregion

		#region messages

		/// <summary>A message's name is the message item's name; its arguments are its children.</summary>
		public virtual void onMessage(Neuron messageItem, Neuron resultItem)
		{
		}

		/// <summary>Called by setValue with the path that changed.</summary>
		public virtual bool onChange(string changePath)
		{
			return false;
		}

		/// <summary>A message with no arguments, named as given.</summary>
		internal static Neuron message(string name)
		{
			return new Neuron(null, new CreationParameters(Element("node", name, string.Empty)));
		}

		#endregion
	}
}
