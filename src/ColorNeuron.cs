/*
 * Keeps a color in a neuron as r, g, b and a children plus a "#RRGGBBAA" hash child, and caches
 * the result as a Color. Writes to either form reach onChange, which recomputes the cached color
 * and the other form. The _refreshEnabled flag switches this off during internal multi-step
 * writes, so they don't trigger a recompute part-way through. The constructor accepts 0–255 input
 * when a true byte child is present, and it prefers a hash child over the components when one
 * exists.
 */
using UnityEngine;
using TorroNor;

	public class ColorNeuron:Neuron {
		private Color _color;
		private bool _refreshEnabled = true;
		
		public ColorNeuron (Neuron parent, CreationParameters parameters) : base(parent, parameters) {
			Neuron byte0to1 = tryGetChild("byte");
			// Divides 0–255 values by 255 with refresh off, so that each single write does not
			// recompute the color part-way through.
			if (byte0to1 != null && byte0to1.Boolean == true) {
				_refreshEnabled = false;
				setValue("r", getNumber("r") / 255f);
				setValue("g", getNumber("g") / 255f);
				setValue("b", getNumber("b") / 255f);
				setValue("a", getNumber("a") / 255f);
				_refreshEnabled = true;
			}

			merge("<color r=\"1.0\" g=\"1.0\" b=\"1.0\" a=\"1.0\"/>");
			
			Neuron _hash = tryGetChild("hash");
			if (_hash != null) {
				_refreshEnabled = false;
				hash = _hash.Text;				
				SetColorFromHash();
				_refreshEnabled = true;				
			}
			else {
				// Without a hash, the color comes from r, g, b and a, and the hash is written from
				// it.
				RefreshColorValue (true, false);
			}
		}
		
		public Color color {
			get {
				return _color; 
			} 
			set {
				SetColorValue(value);				
				RefreshColorValue (true, true);
			}
		}
		
		public float r {
			get {
				return _color.r;
			}
			set {
				setValue("r", value);
			}
		}
		
		public float g {
			get {
				return _color.g;
			}
			set {
				setValue("g", value);
			}
		}
		
		public float b {
			get {
				return _color.b;
			}
			set {
				setValue("b", value);
			}
		}
		
		public float a {
			get {
				return _color.a;
			}
			set {
				setValue("a", value);
			}
		}
		
		public string hash {
			get {
				return getText("hash");
			}
			set {
				setValue("hash", value);
			}
		}
		
		private void SetColorValue(Color value) {
			_refreshEnabled = false;
			
			this.r = value.r;
			this.g = value.g;
			this.b = value.b;
			this.a = value.a;
			
			_color = value;
			
			_refreshEnabled = true;
		}
		
		/// <summary>
		/// With updateHash set, _refreshEnabled takes onChangeEnabled while the hash is written, so
		/// passing false keeps that write from re-entering onChange.
		/// </summary>
		private void RefreshColorValue(bool updateHash, bool onChangeEnabled) {
			float red;
			this.getChild("r").GetRefValue(out red);
			float green;
			this.getChild("g").GetRefValue(out green);
			float blue;
			this.getChild("b").GetRefValue(out blue);
			float alpha;
			this.getChild("a").GetRefValue(out alpha);
			
			_color = new Color(red, green, blue, alpha);
			
			if (updateHash) {
				_refreshEnabled = onChangeEnabled;
				this.hash = ColorToHash(_color);
				_refreshEnabled = true;
			}
		}
		
		public static uint ColorToHashValue(Color color) {
			// Packs the bytes as RRGGBBAA: (1, 0.5, 0, 1) gives 255, 127, 0, 255, which
			// ColorToHash formats as "#FF7F00FF".
			return (
				(((uint)(color.r * 255) << 24) & 0xFF000000)
				| (((uint)(color.g * 255) << 16) & 0x00FF0000)
				| (((uint)(color.b * 255) << 8) & 0x0000FF00)
				| (((uint)(color.a * 255)) & 0x000000FF)
				);
		}
		
		public static string ColorToHash(Color color) {
			return string.Format("#{0:X8}", ColorToHashValue(color));
		}
		
		public static Color HashToColor(string hash) {
			// Append "FF" for webhex strings (e.g. "D85BB0") = #RRGGBB
			if (hash.Length == 6)
			{
				// Six-digit codes get alpha FF, so they come out opaque.
				hash += "FF";
			}
			
			uint valueAsUint = uint.Parse(hash, System.Globalization.NumberStyles.HexNumber);
			return new Color(
				((valueAsUint >> 24) & 0xFF) / 255.0f,	// R
				((valueAsUint >> 16) & 0xFF) / 255.0f,	// G
				((valueAsUint >> 8) & 0xFF) / 255.0f,	// B
				((valueAsUint >> 0) & 0xFF) / 255.0f		// A
				);
		}
		
		private void SetColorFromHash() {
			// Drops the leading '#' that ColorToHash writes.
			string hashAsDigits = getText("hash").Substring(1);
			SetColorValue(HashToColor(hashAsDigits));
		}
		
		/// <summary>
		/// Returns false once the change is handled. While refresh is off it returns true without
		/// touching the color.
		/// </summary>
		public override bool onChange(string changePath) {
			if (_refreshEnabled) {
				if (changePath.Contains("hash")) {
					SetColorFromHash();
					RefreshColorValue (false, false); // do not update the hash otherwise it will kick into an infinite loop
				}
				else{
					RefreshColorValue (true, false);
				}
				return false;
			}
			
			return true;
		}
	}
