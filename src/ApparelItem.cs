/*
 * Keeps one wearable item as a node in the TorroNor neuron tree, with its settings (body part,
 * money value, lock and visibility flags, material, color) in child nodes behind properties that
 * look each child up once and cache it. Initialise applies those settings to a character object.
 * It builds lookup paths into the AvatarFacade's apparel data from the body part and IDs, enables
 * the renderer of the named child transform and loads the material from Resources. saveString and
 * load turn the item into a small XML string and back, and AvatarItem calls both for each of its
 * five parts.
 */
using UnityEngine;
using System.Collections.Generic;
using TorroNor;
using System.Globalization;

public class ApparelItem : Neuron {
		
	/// <summary>
	/// saveString writes this into the "v" element, and load refuses any data whose "v" text
	/// differs from it.
	/// </summary>
	private const string CURR_APPAREL_VERSION = "1";
	
	/// <summary>
	/// Holds one name array per category in the order the constructor adds them (hair, top, bottom,
	/// shoes, head, accessory), and MeshName indexes it by BodyPartID.
	/// </summary>
	private List<string[]> meshNames;
	private string[] bodyParts = { "Hair", "Top", "Bottom", "Shoes", "Face" } ;
	private string[] bodyPartLocation = { "hairs", "tops", "bottoms", "shoes", "faces" } ;
	private string[] meshNamesHair = {"H_Loose_curl","H_Shoulder_Straight","H_Tight_Curl","H_Ponytail","H_Shoulder_Wave",
		"H_Shoulder_Straight","H_Moms_Hair","H_Dad_Hair","H_Bowl_Cut","H_Braids","H_Donkeytail","H_Hermoine","H_Wavy_Hair","H_Washed"};
	private string[] meshNamesTop = { "T_Body","T_BodySparkle" };
	private string[] meshNamesBottom = { "L_Layered_Miniskirt", "L_Pedal_pushers", "L_Pleated_skirt", "L_Riding_Leggings",
		"L_Moms_Skirt","L_Jeans","L_Shorts","L_JeansSparkle","L_Pleated_skirtSparkle" };
	private string[] meshNamesShoes = { "S_Boots", "S_Shoes" };
	private string[] meshNamesHead = { "Head" };
	private string[] meshNamesAccessory = {"A_Aliceband_1","A_Aliceband_2","A_Bow_1","A_Bow_2",
		"A_Butterflypin_1","A_Butterflypin_2","A_Crownpin_1","A_Crownpin_2","A_Flowerpin1_1",
		"A_Flowerpin1_2","A_Flowerpin2_1","A_Flowerpin_2_2","A_Glasses_1","A_Glasses_2","A_Heartpin_1",
		"A_Heartpin_2","A_Musicnotepin_1","A_Musicnotepin_2","A_Pawprintpin_1","A_Pawprintpin_2","A_Starpin_1",
		"A_Starpin_2"};
	public GameObject mesh;
	public string location = "prototypes.apparelItems.";
	public string meshLocation = string.Empty;
	public string materialLocation = string.Empty;
	public Material material;
	/// <summary>
	/// -1 means no mesh. Initialise sets it from the "mesh" child, load sets it through MeshID, and
	/// saveString writes it as meshID.
	/// </summary>
	private int meshID = -1;

	private Neuron bodyPartID;
	private Neuron isVisible;
	private Neuron color;
	private Neuron moneyValue;
	private Neuron isLocked;
	private Neuron isOwned;
	private Neuron unlockCode;
	private Neuron isNotInStandalone;
	private Neuron materialID = null;
	private ColorNeuron _customColor;
	
	public ApparelItem( Neuron parent, CreationParameters parameters ) : base( parent, parameters ) {
		meshNames = new List<string[]>();
		meshNames.Add( meshNamesHair );
		meshNames.Add( meshNamesTop );
		meshNames.Add( meshNamesBottom );
		meshNames.Add( meshNamesShoes );
		meshNames.Add( meshNamesHead );
		meshNames.Add( meshNamesAccessory );
	}
	
	/// <summary>
	/// Expects BodyPartID, the "mesh" child and MaterialID to be set already, for example by load,
	/// and the facade's apparel data to be loaded. Returns early if the facade is missing or the
	/// named transform is not found on the girl object.
	/// </summary>
	public void Initialise( GameObject girl )
	{
			AvatarFacade avataritems = Facades<AvatarFacade>.Instance;
			
			if (avataritems == null) {
				Debug.LogError("Cannot initialise apparel item because AvatarFacade is not registered");
				return;
			}
			
			int bodyPartID = BodyPartID;
			string bodyPartLocation = this.bodyPartLocation[bodyPartID];
			string bodyPart = bodyParts[bodyPartID];
			
			// get the mesh
			Neuron mn = tryGetChild( "mesh" );
			if(mn != null) {
				meshID = mn.Value.Int;
				// Example: body part 1 with mesh 2 gives "tops/meshTop2", and the text of that
				// neuron is the name of the child transform to show.
				string s = string.Format("{0}/mesh{1}{2}",bodyPartLocation,bodyPart,meshID);
				Neuron mesh = avataritems.apparel.tryGetNeuron(s);
				if (mesh != null) 
				{
					Transform meshT = girl.transform.FindChild(mesh.Text);
					if (meshT == null)
					{					
						Debug.LogError("Cannot find " + mesh.Text);
						return;
					}
					this.mesh = meshT.gameObject;
					this.mesh.renderer.enabled = true;
				}
			} else { 
				Debug.LogWarning("No mesh found");
				meshID = -1;
			}

			string meshMaterialReference = string.Empty;
			// Face items skip this step, because the avatar's own Initialise assigns their three
			// face materials.
			if ( this.mesh != null && !(getName().StartsWith("face")) )
			{	
				// MaterialID 3 gives "tops/matTop3". The path is kept in materialLocation, which
				// saveString writes as matl and load turns back into a MaterialID.
				meshMaterialReference = string.Format("{0}/mat{1}{2}",bodyPartLocation,bodyPart,MaterialID);
				materialLocation = meshMaterialReference;
				Neuron material = avataritems.apparel.tryGetNeuron(meshMaterialReference);
			
				if (material != null) {
					this.material = Resources.Load(material.Text, typeof(Material)) as Material;
					if (this.material != null) {
						
						this.mesh.renderer.material = this.material;
						
					} else {
						Debug.LogWarning("Could not load material " + 
							material.Text + " from Resources");
					}
				} else {
					Debug.LogWarning("Material Reference '" + meshMaterialReference + "' not found for apparel " + getName());
				}
				
				// Runs even when the material could not be loaded, so the color goes onto whatever
				// material the renderer already has.
				applyClothingColor();
				
			} else {
				Debug.LogWarning("Material not found for apparel " + getName());
			}
	}
	

	/// <summary>
	/// Apply the current color to the material
	/// </summary>
	public void applyClothingColor()
	{		
		// Needs mesh, which Initialise sets.
		mesh.renderer.material.SetColor("_ClothingColor",Color);
	}
	
	public void setSkinColor( Color _color ) { 
		
		mesh.renderer.material.SetColor("_SkinColor", _color );
	}
	
	/// <summary>
	/// Serialize this instance into XML format.
	/// </summary>
	/// <param name='_name'> Name of the neuron.
	/// <returns>XML format string.
	/// </returns>
	public string saveString( string _name )
	{
		// An empty name falls back to "apparelItem" as the wrapping element. AvatarItem passes
		// short names such as "h" or "t".
		string s = _name.Length == 0 ? "apparelItem" :  _name;
		
		string parts = "<" + s + ">";
		
		parts += "<v>" + CURR_APPAREL_VERSION + "</v>";
		parts += "<id>" + name + "</id>";
		parts += "<MV>" + MoneyValue + "</MV>";
		parts += "<BP>" + BodyPartID + "</BP>";
		parts += "<meshID>" + meshID + "</meshID>";
		parts += "<IsL>" + IsLocked + "</IsL>";
		parts += "<IsNIS>" + IsNotInStandalone + "</IsNIS>";
		parts += "<IsV>" + IsVisible + "</IsV>";
		parts += "<IsO>" + IsLocked + "</IsO>";
		// Invariant culture keeps '.' as the decimal separator, so load, which also parses
		// invariantly, reads the same numbers in any locale.
		parts += string.Format(CultureInfo.InvariantCulture, "<c>{0},{1},{2},{3}</c>", Color.r, Color.g, Color.b, Color.a);
		parts += "<l>" + location + "</l>";
		parts += "<ml>" + meshLocation.Replace(location,string.Empty) + "</ml>";
		parts += "<matl>" + materialLocation.Replace(location,string.Empty) + "</matl>";
		
		parts += "</" + s + ">";
		return parts;
	}
	
	/// <summary>
	/// Loads the previously generated apparel item string data into this apparel item.
	/// </summary>
	/// <param name='data'> A string representation of the apparel item due to be loaded
	/// <returns>true if the item was loaded.
	/// </returns>
	public bool load( Neuron data )
	{
		Neuron ver = data.tryGetChild("v");
		if ( ver == null || ver.Text != CURR_APPAREL_VERSION)
		{
			Debug.LogError("Incompatible apparel version");
			return false;
		}

		// Each property setter writes its own child node, so these values persist in the tree.
		// MeshID also updates the cached meshID.
		MoneyValue = (int)data.getNumber("MV");
		BodyPartID = (int)data.getNumber("BP");
		MeshID = (int)data.getNumber("meshID");
		IsLocked = data.getBoolean("IsL");
		IsNotInStandalone = data.getBoolean("IsNIS");
		IsVisible = data.getBoolean("IsV");
		
		string[] c = data.getText("c").Split(new char[] {','});
		// Only three components are read, and alpha is always set to 1 whatever the saved fourth
		// value is.
		Color = new Color(float.Parse(c[0], CultureInfo.InvariantCulture),float.Parse(c[1], CultureInfo.InvariantCulture),float.Parse(c[2], CultureInfo.InvariantCulture),1f);
		
		this.location = data.getText("l");
		string mat = data.getText("matl");
		if (mat != string.Empty) {
			// ExtractNumbers keeps only the digits, so "tops/matTop3" gives 3. An empty matl gives
			// material 0.
			MaterialID = int.Parse( AvatarItem.ExtractNumbers(mat));
		} else{
			MaterialID = 0;
		}

		return true;
	}
	
	/// <summary>
	/// Writes the "mesh" child as well as the field, so a later Initialise reads the same ID back
	/// from the tree.
	/// </summary>
	private int MeshID { 
		get { return meshID;} 
		set {
			setValue("mesh",value);
			meshID = value;
		} 
	}
	/// <summary>
	/// Gets the name of the mesh without the file suffix.
	/// <summary>
	public string MeshName {  
		get {
			if ( meshID < 0 ) return string.Empty;
			if ( meshNames == null ) return string.Empty;
			
			// meshID counts from 1, so body part 0 with meshID 2 returns "H_Shoulder_Straight".
			return meshNames[ BodyPartID ][ meshID - 1 ];
		}
	}
	
	/// <summary>
	/// Gets or sets the material ID.
	/// </summary>
	/// <value>
	/// The material ID.
	/// </value>
	public int MaterialID {
		// As with the other stored properties, the child is fetched once and cached. getChild with
		// true makes sure the child exists (see IsVisible), and the setter writes by name through
		// setValue.
		get {
			if (materialID == null) {
				materialID = getChild("material", true);
			}
			return materialID.Value.Int;
		}
		set {
			if (materialID == null) {
				materialID = getChild("material", true);
			}
			setValue("material",value);
		}
	}
	
	
	public int BodyPartID {
		get {
			if (bodyPartID == null) {
				bodyPartID = getChild("bodyPart", true);
			}
			return bodyPartID.Value.Int;
		}
		set {
			if (bodyPartID == null) {
				bodyPartID = getChild("bodyPart", true);
			}
			setValue("bodyPart",value);
		}
	}

	public int MoneyValue {
		get {
			if (moneyValue == null) {
				moneyValue = getChild("money", true);
			}
			return moneyValue.Value.Int;
		}
		set {
			if (moneyValue == null) {
				moneyValue = getChild("money", true);
			}
			setValue("money",value);
		}
	}

	/// <summary>
	/// Resolves the color child once. An existing "color" child is used as it is; otherwise a new
	/// one is created whose NeuronRef points at a private ColorNeuron built from bytes 0,0,0,255,
	/// which ColorNeuron scales to opaque black.
	/// </summary>
	private void VerifyColor() {
		if (color != null) { return; }
		
		color = tryGetChild("color");
		
		if (color != null) { return; }
		
		if (_customColor == null) {
			_customColor = Neuron.generate("<color name=\"customColor\" r=\"0\" g=\"0\" b=\"0\" a=\"255\" byte=\"True\"/>") as ColorNeuron;
		}
		
		color = getChild("color", true);
		color.NeuronRef = _customColor;
	}
	
	public Color Color {
		get {
			VerifyColor();
			return (color.NeuronRef as ColorNeuron).color;
		}
		set {
			VerifyColor();
			(color.NeuronRef as ColorNeuron).color = value;
		}
	}
	
	public bool IsLocked {
		get {
			if (isLocked == null) {
				isLocked = getChild("isLocked", true);
			}
			return isLocked.Value.Bool;
		}
		set {
			if (isLocked == null) {
				isLocked = getChild("isLocked", true);
			}
			setValue("isLocked", value);
		}
	}

	public bool IsNotInStandalone {
		get {
			if (isNotInStandalone == null) {
				isNotInStandalone = getChild("isNotInStandalone", true);
			}
			return isNotInStandalone.Value.Bool;
		}
		set {
			if (isNotInStandalone == null) {
				isNotInStandalone = getChild("isNotInStandalone", true);
			}
			setValue("isNotInStandalone", value);
		}
	}
	
	public bool IsVisible {
		get {
			if (isVisible == null) {
				// On first read a missing isVisible child is created and set to true, so items
				// start visible, while the other flags start with whatever a new child holds.
				if ( getChild("isVisible") == null )
				{
					isVisible = getChild("isVisible", true);	// make sure it exists first
					IsVisible = true; // will always be visible at first
				}
				else
				{
					isVisible = getChild("isVisible");
				}
			}
			return isVisible.Value.Bool;
		}
		set {
			if (isVisible == null) {
				isVisible = getChild("isVisible", true);
			}
			setValue("isVisible", value);
		}
	}
}
