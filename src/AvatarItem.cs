/*
 * Groups an avatar's five apparel items with its skin color and three face parts, each face part
 * with its own material number and color. load builds the child nodes from saved data, with one
 * ApparelItem per part and one color node per face part. Initialise then reads those children,
 * initialises each apparel item on the character object, loads the face materials and applies the
 * colors. saveString writes the state back as XML in the layout load reads. The face lists are
 * filled by Initialise, so the color setters and saveString depend on it having run.
 */
using UnityEngine;
using System.Collections.Generic;
using TorroNor;
using System.Text.RegularExpressions;
using System.Globalization;

public class AvatarItem : Neuron {
	
	/// <summary>
	/// Initialise fills this in face-part order, and saveString stores the names as fm0 to fm2.
	/// </summary>
	public List<Material> faceMaterials;
		
	public List<ApparelItem> apparelItems;
	public ApparelItem Hair;
	public ApparelItem Face;
	public ApparelItem Top;
	public ApparelItem Bottom;
	public ApparelItem Shoes;
	
	public string location = "prototypes.apparelItems.";
	public string avatarName = "undefined";
	public Color skinColor = new Color();
	/// <summary>
	/// This order fixes the indexes used elsewhere: 0 is eyes, 1 is cheek and 2 is mouth, as in
	/// setEyeColor, setLipColor and saveString.
	/// </summary>
	private string[] faceParts = { "eyes", "cheek", "mouth" };
	public List<Color> faceColors;
	private Material[] faceMeshMaterials;
	public string avatarImage = string.Empty;
	public string hairAccessoryName = string.Empty;// eg "A_Starpin_1"

	public AvatarItem( Neuron parent, 
		CreationParameters parameters ) : base( parent, 
		parameters ) {}

	/// <summary>
	/// Expects the children that load creates: "skin", the five apparel items and face_eyes,
	/// face_cheek and face_mouth. The apparel items run first so that Face.mesh is set. Then come
	/// the face materials, and then the skin color, which needs both apparelItems and
	/// faceMeshMaterials.
	/// </summary>
	public void Initialise( GameObject girl )
	{	
		AvatarFacade avatarItems = Facades<AvatarFacade>.Instance;

		if (avatarItems == null) {
			Debug.LogError("Cannot initialise avatar because AvatarFacade is not registered");
			return;
		}
		
		
		faceColors = new List<Color>();
		faceMaterials = new List<Material>();
		
		
		// Get the name
		avatarName = getName();
		
		// Get the skin color
		Neuron skinNode = tryGetChild("skin");
		// The skin node is either a ColorNeuron itself or a node whose NeuronRef is one.
		if (skinNode is ColorNeuron) {
			skinColor = (skinNode as ColorNeuron).color;
		}
		else {
			skinColor = (skinNode.NeuronRef as ColorNeuron).color;
		}
		
		// Get the apparel parts
		if (Hair == null ) Hair = (ApparelItem)tryGetChild("hair");
		if (Top == null ) Top = (ApparelItem)tryGetChild("top");
		if (Bottom == null ) Bottom = (ApparelItem)tryGetChild("bottom");
		if (Shoes == null ) Shoes = (ApparelItem)tryGetChild("shoes");
		if (Face == null ) Face = (ApparelItem)tryGetChild("face");
		
		updateItemLists();

		// Initialise each apparel item
		foreach( ApparelItem apparel in apparelItems )
		{
			if ( apparel != null ) apparel.Initialise( girl );
		}


		// Face materials
		faceMeshMaterials = new Material[3];
		for (int i = 0; i < faceParts.Length; ++i) {
			string facePart = faceParts[i];
			// Get the neuron attached to the face part
			Neuron facenode = tryGetChild("face_" + facePart);
			// Get the material for this
			string materialPath = string.Format("faces/matFace_{0}{1}", facePart, facenode.tryGetNeuron("material").Value.String);
			Neuron material = avatarItems.apparel.tryGetNeuron(materialPath);
			if (material == null) {
				Debug.LogWarning("Could not find material " + materialPath + " in apparel data");
				return;
			}
			Material mat = Resources.Load(material.Text, typeof(Material)) as Material;
			if (mat == null) {
				Debug.LogWarning("Could not load material " + material.Text + " from Resources");
				return;
			}
			faceMaterials.Add(mat);

			// Store for texturing model
			faceMeshMaterials[i] = mat;

			// Get the face color
			Neuron colorNode = facenode.tryGetNeuron("color");
			if (colorNode != null) {
				if (colorNode is ColorNeuron) {
					faceColors.Add((colorNode as ColorNeuron).color);
				}
				else {
					faceColors.Add((colorNode.NeuronRef as ColorNeuron).color);
				}
			}
			else {
				// Falls back to blue so that faceColors keeps one entry per face part.
				faceColors.Add(Color.blue);
			}		
		}
		
		// Set the face materials
		if (Face.mesh != null) {
			Face.mesh.renderer.materials = faceMeshMaterials;
		}
		
		setSkinColor(skinColor);		
	}
	
	public void setEyeColor( Color _color ) { 
		faceColors[0] = _color;
		updateFaceColors(); 
	}
	
	public void setLipColor( Color _color ) { 
		faceColors[2] = _color;
		updateFaceColors(); 
	}

	public void updateFaceColors() {

			if ( Face.mesh == null )
			{
				Debug.LogWarning("updateFaceColors: Face's mesh is not set");
				return;
			}
			
			// Material i of the face mesh matches face part i, as Initialise assigned them from
			// faceMeshMaterials.
			for (int i = 0; i < faceColors.Count; ++i) {
				Face.mesh.renderer.materials[i].SetColor("_ClothingColor",faceColors[i]);				
				Face.mesh.renderer.materials[i].SetColor("_SkinColor",skinColor);
			}
	}
	
	/// <summary>
	/// Updates the item lists based on the current items.
	/// </summary>
	public void updateItemLists(){
		// The order here is the order updatePartsWithItems reads back, with Face at index 4. Null
		// items are still added, to keep the order, and are passed over where the list is used.
		apparelItems = new List<ApparelItem>();

		if ( Hair == null ) Debug.LogWarning(getName() + ": No Hair!");
		apparelItems.Add( Hair );
		
		if ( Top == null ) Debug.LogWarning(getName() + ": No Top!");
		apparelItems.Add( Top );
		
		if ( Bottom == null ) Debug.LogWarning(getName() + ": No Bottom!");
		apparelItems.Add( Bottom );
		
		if ( Shoes == null ) Debug.LogWarning(getName() + ": No Shoes!");
		apparelItems.Add( Shoes );
		
		if ( Face == null ) Debug.LogWarning(getName() + ": No Face!");
		apparelItems.Add( Face );
	}
	
	public void updatePartsWithItems(){
		Hair = apparelItems[0];
		Top = apparelItems[1];
		Bottom = apparelItems[2];
		Shoes = apparelItems[3];
		Face = apparelItems[4];
	}
	
	
	/// <summary>
	/// Updates the color of the skin.
	/// Currently it applies this color to all apparel items.
	/// </summary>
	/// <param name='_color'>
	/// _color.
	/// </param>
	public void setSkinColor( Color _color ){
		skinColor = _color;
		
		foreach( ApparelItem apparel in apparelItems )
		{
			if ( apparel != null ) apparel.setSkinColor(skinColor);
		}
		// Sets the skin color on the face materials directly; updateFaceColors then writes it to
		// the face mesh's materials too.
		foreach( Material material in faceMeshMaterials ) {
			material.SetColor("_SkinColor", skinColor);
		}
		
		updateFaceColors();
	}
	
	/// <summary>
	/// Serialize this avatar into an XML format.
	/// </summary>
	/// <returns>
	/// XML format string
	/// </returns>
	public string saveString()
	{
		string parts = "<avatar>";
			
			parts += xmlNode("v","1");
			
			parts += xmlNode("id",getName());
			parts += xmlNode("name",avatarName);
			
			parts += xmlNode("sc", col(skinColor));
			parts += xmlNode("fc0", col(faceColors[0]));
			parts += xmlNode("fc1", col(faceColors[1]));
			parts += xmlNode("fc2", col(faceColors[2]));
			parts += xmlNode("fm0", faceMaterials[0].name);
			parts += xmlNode("fm1", faceMaterials[1].name);
			parts += xmlNode("fm2", faceMaterials[2].name);
		
			parts += Hair.saveString("h");
			parts += Top.saveString("t");
			parts += Bottom.saveString("b");
			parts += Shoes.saveString("s");
			parts += Face.saveString("f");
		
			parts += xmlNode("ha",hairAccessoryName);

		parts += "</avatar>";
		return parts;
	}
	
	private ApparelItem CreateApparelItem(string name, Neuron data) {
		ApparelItem app= null;
		if (data != null) {

			// The item is added as a child first, and then load fills its child nodes from the
			// saved element.
			app=add(string.Format("<ApparelItem name=\"{0}\"/>",name)) as ApparelItem;
			app.load(data);
		}
		else { 
			Debug.LogWarning("Could not create " + name + ", no data");
		}
		return app;
	}

	private void AddFaceItem(string name, Neuron col, Neuron mat, string other = null) {
		// Only the digits of the saved material name are kept, so a name ending in 3 gives
		// material 3. The optional text goes in as extra attributes such as isEyes.
		int mtl = int.Parse( ExtractNumbers(mat.Text) );
		Neuron face = add(string.Format("<node name=\"{0}\" bodyPart=\"4\" material=\"{1}\" {2}/>",name,mtl,((other!=null)?other:string.Empty)));
		AddColor(face, "color", col);		
	}
	
	private void AddColor(Neuron parent, string name, Neuron col) {
		// Scales 0–1 floats to bytes by truncation and marks byte="True" so ColorNeuron scales
		// them back. For example, 0.5 becomes 127 and then about 0.498. Alpha is always 255.
		string[] colors = col.Text.Split(new char[] {','});
		parent.add(string.Format("<color name=\"{0}\" r=\"{1}\" g=\"{2}\" b=\"{3}\" a=\"255\" byte=\"True\"/>",
			name,
			(int)(float.Parse(colors[0], CultureInfo.InvariantCulture)*255),
			(int)(float.Parse(colors[1], CultureInfo.InvariantCulture)*255),
			(int)(float.Parse(colors[2], CultureInfo.InvariantCulture)*255)));
	}
	
	public static string ExtractNumbers(string expr)
	{
		// Splitting on every non-digit and joining with nothing keeps just the digits in order.
		// "a1b2" gives "12", and a string with no digits gives an empty string.
		return string.Join(null, Regex.Split(expr, "[^\\d]"));
	}
	
	/// <summary>
	/// Loads the previously generated avatar string data into this avatar
	/// </summary>
	/// <param name='loadString'>
	/// the avatar due to be loaded
	/// </param>
	public bool load ( string loadString ) { 
		
		if(loadString.Length == 0 ){
			Debug.Log("****  COULDN'T LOAD AVATARITEM - loadString was empty");
			return false;
		}
		
		Neuron data = LegoAPI.Instance.loadedDataNeuronHierarchy.tryGetChild( "avatar" );
		if( data == null ) {
			Debug.Log("Save Data is empty (i)"); // no data has been saved, don't load
			return false;
		}
		Neuron id = data.tryGetChild( "id" );
		if( id == null ) {
			Debug.Log("Save Data is empty (ii)"); // no data has been saved, don't load
			return false;
		}
		avatarName = data.getChild("name").Text;
			
			// Adds a "skin" color child, which Initialise reads back as the skin color.
			AddColor(this, "skin", data.getChild("sc"));
			
			Hair = CreateApparelItem("hair",data.tryGetChild("h"));//load the artefacts
			Top = CreateApparelItem("top",data.tryGetChild("t"));
			Bottom = CreateApparelItem("bottom",data.tryGetChild("b"));
			Shoes = CreateApparelItem("shoes",data.tryGetChild("s"));
			Face = CreateApparelItem("face",data.tryGetChild("f"));

			Neuron ha = data.tryGetChild("ha");
			if (ha!=null) {
				hairAccessoryName = ha.Text;
			}
		
			AddFaceItem("face_eyes", data.getChild("fc0"), data.getChild("fm0"),"isEyes=\"True\"");
			AddFaceItem("face_cheek", data.getChild("fc1"), data.getChild("fm1"),null);
			AddFaceItem("face_mouth", data.getChild("fc2"), data.getChild("fm2"),"isMouth=\"True\"");

			
		return true;
	}
	
	private string xmlNode(string node, string val){
		return "<"+node+">"+val+"</"+node+">";
	}
	private string col(Color _col){
		// Invariant culture keeps '.' as the decimal separator, so the text parses the same way in
		// AddColor.
		return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", _col.r, _col.g, _col.b, _col.a);
	}
	private Color col(string _col){
		string[] col = _col.Split(new char[] {','});
		return new Color(float.Parse(col[0], CultureInfo.InvariantCulture),float.Parse(col[1], CultureInfo.InvariantCulture),float.Parse(col[2], CultureInfo.InvariantCulture),float.Parse(col[3], CultureInfo.InvariantCulture));
	}
	
	/// <summary>
	/// Logs each child at error level after its path prefix and recurses while depth is above 0, so
	/// depth 0 lists only the direct children.
	/// </summary>
	private void listChildrenOfNeuronToDepth(Neuron neuronToListChildrenOf, int depth, string prefix = "") {
		if (prefix.Length <= 0) {
			prefix = NeuronToString(neuronToListChildrenOf);
		}
		var children = new List<Neuron>();
		neuronToListChildrenOf.getChildren(children);
		foreach (Neuron child in children) {
			Debug.LogError(prefix + NeuronToString(child));
			if (depth > 0) {
				listChildrenOfNeuronToDepth(child, depth - 1, prefix + NeuronToString(child));
			}
		}
	}
	
	private string NeuronToString(Neuron neuron) {
		if (neuron.Value != null) {
			return "[" + neuron.getName() + ": " + neuron.Value.String + "]";
		}
		else {
			return "[" + neuron.getName() + "]";
		}
	}
}
