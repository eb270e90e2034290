/*
 * Dresses and animates a character model. Initialise sorts the child meshes into hair, top,
 * bottom, shoes and face lists by name prefix and takes the first of each as the shown item.
 * SetAvatar then fetches an avatar from the avatar facade and applies its apparel, skin tone and
 * hair accessory to those meshes. Start runs the animation setup, Initialise and SetAvatar in that
 * order, so dressing needs Initialise to have run first. SetAvatarOnGirl finds a tagged object and
 * applies a named avatar to the Girl on it or below it.
 */
using System.Collections.Generic;

using UnityEngine;

using TorroNor;

public class Girl : MonoBehaviour
{

	public AnimationClip startAnim;
	public static string[] idleAnims = new string[] { "nina@bored", "nina@bashful", "nina@happy_idle", "nina@joyful_jump", "nina@wave", "nina@dance" };
	
	
	public string avatarName = "Default";
	
	public AvatarFacade avatarFacade;
	public AvatarItem avatar;
	
	private string GIRL_PREFAB_NAME = "nina_prefab";
	private bool[] hasSelected = new bool[] {false, false, false, false};
	/// <summary>
	/// Order matches the slot indices of allItems and items: 0 Hair, 1 Top, 2 Bottom, 3 Shoes; Face
	/// is slot 4 and is handled apart.
	/// </summary>
	private string[] bodyParts = new string[] {"Hair", "Top", "Bottom", "Shoes"};
	
	private string state = string.Empty;
	private int currentNode;
	
	private string animationName = "nina@bored";
	private string finishedEventName = string.Empty;
	
	private string currentNodeName = string.Empty;
	
	/// <summary>
	/// Every candidate mesh for each slot, indexed like bodyParts with faces at 4.
	/// </summary>
	private List<List<GameObject>> allItems;
	
	/// <summary>
	/// The mesh currently chosen for each slot, indexed like allItems.
	/// </summary>
	private List<GameObject> items;
	private List<GameObject> meshHair;
	private List<GameObject> meshTop;
	private List<GameObject> meshBottom;
	private List<GameObject> meshShoes;
	private List<GameObject> meshFaces;
	
	private string friendsShaderName = "Custom/FriendsShader";
	
	private string animationFinishedEvent;
		
	public void Initialise()
	{
		avatarFacade = Facades<AvatarFacade>.Instance;
		if (avatarFacade == null)
		{
			Debug.LogError("Avatar Facade Not Found!");
			return;
		}
		
		items 				= new List<GameObject>();
		meshHair 			= new List<GameObject>();
		meshTop 			= new List<GameObject>();
		meshBottom 			= new List<GameObject>();
		meshShoes 			= new List<GameObject>();
		meshFaces 			= new List<GameObject>();
		
		allItems 			= new List<List<GameObject>>();
		
		allItems.Add(meshHair);
		allItems.Add(meshTop);
		allItems.Add(meshBottom);
		allItems.Add(meshShoes);
		allItems.Add(meshFaces);
		
		// Each direct child is sorted by the first two characters of its name; a name shorter than
		// two characters makes Substring throw.
		for(int i=0; i<transform.GetChildCount(); i++)
		{
			GameObject meshObject = transform.GetChild(i).gameObject;
			string identifier = meshObject.name.Substring(0, 2);
			
			// default all to off, accessories
			meshObject.active = false;
			
			if(identifier == "H_")
				meshHair.Add(meshObject);
			else if(identifier == "T_")
				meshTop.Add(meshObject);
			else if(identifier == "L_")
				meshBottom.Add(meshObject);
			else if(identifier == "S_")
				meshShoes.Add(meshObject);
			else if((identifier == "F_")||(meshObject.name == "Head") || meshObject.name == "HeadMesh")
			{
				meshObject.active = true;
				meshObject.renderer.materials = new Material[] { new Material(Shader.Find(friendsShaderName)), new Material(Shader.Find(friendsShaderName)), new Material(Shader.Find(friendsShaderName)) };
				meshObject.renderer.materials[0].shader = Shader.Find(friendsShaderName);
				meshObject.renderer.materials[1].shader = Shader.Find(friendsShaderName);
				meshObject.renderer.materials[2].shader = Shader.Find(friendsShaderName);
				meshFaces.Add(meshObject);
			}
			else
				meshObject.active = false;
			
			// Every inactive child other than Root and A_ accessories has its material's shader
			// set to the custom shader.
			if(!meshObject.active)
			{
				if(meshObject.name != "Root")
				{
					if (identifier != "A_")
					{
						meshObject.renderer.material.shader = Shader.Find(friendsShaderName);
					}
				}
			}
		}

		// The first mesh in each list becomes the initial item, so each list needs at least one
		// match or the indexing throws.
		items.Add(meshHair[0]);
		items.Add(meshTop[0]);
		items.Add(meshBottom[0]);
		items.Add(meshShoes[0]);
		items.Add(meshFaces[0]);

	}
	

	
	private void Start()
	{
		// make sure all animation-layers are == 0
		foreach (AnimationState state in animation)
			state.layer = 0;
		animation.SyncLayer(0);
		
		// make sure animation doesnt play automatically
		animation.playAutomatically = false;
		
		// default animation - all anims are played via Animation Trigger
		if(!animation.isPlaying)
		{
			// The start clip plays from its beginning only when nothing is playing yet.
			animationName = startAnim.name;
			playAnimation(startAnim.name);
		}
		
		// Initialise fills the facade and lists that SetAvatar relies on, so it must run before
		// it.
		Initialise();
		
		SetAvatar(avatarName);
	}
	
	/// <summary>
	/// Maps a part name to its slot index: Face gives 4, Hair through Shoes give 0 through 3, and
	/// any unknown name falls back to 0, the hair slot.
	/// </summary>
	private int bodyPartID(string part)
	{
		if(part == "Face")
			return 4;
		
		for(int i=0; i<bodyParts.Length; i++)
		{
			if(bodyParts[i] == part)
				return i;
		}
		
		return 0;
	}
	

	public void SetAvatar(string avatarName)
	{
		if(avatarName == null || avatarName == string.Empty)
			avatarName = "Nina";
		
		// The avatar is fetched by name and initialised on this object before its apparel is
		// applied.
		avatar = avatarFacade[avatarName];
		
		avatar.Initialise(gameObject); 
		updateBody();
	}
	
	public void updateBody()
	{
		// List position is used as the slot index, so entry i dresses slot i, with 4 the face;
		// null entries leave their slot unchanged.
		for(int i=0; i<avatar.apparelItems.Count; i++)
			if(avatar.apparelItems[i] != null)
				updateBodyPartMeshMaterial(i, avatar.apparelItems[i]);
		
		// update skin color
		updateSkinTone(avatar.skinColor);
		
		setHairAccessory(avatar.hairAccessoryName);
	}
	
	public void updateSkinTone(Color _colour)
	{
		avatar.setSkinColor(_colour);
		
		// update head/body materials that support skin color
		foreach(GameObject itemsObj in items)
		{
			// Every material of each chosen mesh gets _SkinColor, clothing meshes included.
			foreach (Material m in itemsObj.renderer.materials)
				 m.SetColor("_SkinColor", _colour);
		}
	}

	public void updateEyeColor(Color _colour)
	{
		avatar.setEyeColor(_colour);

		// update the eye colour on the face mesh material
		items[4].renderer.materials[0].SetColor("_ClothingColor", _colour);

	}
	
	/// <summary>
	/// For the face slot, an apparel mesh only lends its materials and the method stops there.
	/// Otherwise the slot's old mesh is hidden and the one with the apparel's mesh name is shown,
	/// with HeadMesh standing in for Head. After that the material properties and colour are
	/// copied. For example, slot 1 showing T_A given apparel T_B turns T_A off, turns T_B on and
	/// gives it the apparel colour. If nothing matches, the old mesh stays in items but hidden.
	/// </summary>
	private void updateBodyPartMeshMaterial(int reelID, ApparelItem apparelItem)
	{
		// detect Face so that it can copy material properties
		if(reelID == 4)
		{
			if(apparelItem.mesh != null)
			{
				items[reelID].renderer.materials = apparelItem.mesh.renderer.materials;
				return;
			}
		}
		
		// material is already being used
		if(items[reelID].name != apparelItem.MeshName)
		{
			// deactivate previous used mesh
			items[reelID].active = false;
			
			// find the mesh in all and update to current body
			foreach(GameObject g in allItems[reelID])
			{
				if((g.name == apparelItem.MeshName)||(g.name == "HeadMesh" && apparelItem.MeshName == "Head"))
				{
					items[reelID] = g;
					g.active = true;
				}
			}
		}
		
		// object was disabled but new mesh available
		else if(!items[reelID].active)
		{
			// Same mesh as before but hidden, for instance after a failed match, so it is shown
			// again.
			items[reelID].active = true;
		}
	
		// update Material - emission, alpha etc
		if(apparelItem.material != null)
			items[reelID].renderer.material.CopyPropertiesFromMaterial(apparelItem.material);
		
		// update the clothing colour
		if(reelID < 4)
			items[reelID].renderer.material.SetColor("_ClothingColor", apparelItem.Color);

	}

	/// <summary>
	/// Matches names that contain the given text, across all descendants, not just direct children.
	/// </summary>
	private List<GameObject> findAllChildrenWhoseNameIncludes(string name)
	{
		List<GameObject> ret = new List<GameObject>();
		findAllChildrenWhoseNameIncludes(transform, name, ref ret);
		return ret;
	}

	/// <summary>
	/// Depth-first over the whole subtree, with each parent added before its descendants.
	/// </summary>
	private void findAllChildrenWhoseNameIncludes(Transform root, string name, ref List<GameObject> ret)
	{
		foreach (Transform child in root)
		{
			if(child.gameObject.name.Contains(name))
			{
				ret.Add(child.gameObject);
			}
			findAllChildrenWhoseNameIncludes(child, name, ref ret);
		}
	}
	
	/// <summary>
	/// Toggles every descendant whose name contains the text, so a short text such as A_ reaches
	/// all accessories.
	/// </summary>
	public void activateBodyPart(string bodyPartName, bool isActive)
	{
		List<GameObject> bodyPartObjs = findAllChildrenWhoseNameIncludes(bodyPartName);
		
		if(bodyPartObjs.Count > 0)
		{
			foreach(GameObject bodyPartObj in bodyPartObjs)
			{
				bodyPartObj.active = isActive;
			}
		}
	}
	
	/// <summary>
	/// Hides all accessories and records the new name. Unless the name is empty, it then shows the
	/// variant suffixed _2 for the listed hair meshes, or _1 otherwise. For example, accessory Bow
	/// with H_Bowl_Cut shows every object whose name contains Bow_2.
	/// </summary>
	public void setHairAccessory(string accessoryName)
	{
		// deactivate all accessories
		activateBodyPart("A_", false);
		
		avatar.hairAccessoryName = accessoryName;
		
		if(accessoryName.Length == 0)
			return;
		
		string accessoryModelAppendix = "_1";
		string hair = avatar.Hair.MeshName;
		if(hair == "H_Dad_Hair" || hair == "H_Bowl_Cut" || hair == "H_Donkeytail" || hair == "H_Wavy_Hair" || hair == "H_Hermoine")
			accessoryModelAppendix = "_2";
		activateBodyPart(accessoryName + accessoryModelAppendix, true);
	}


	//**************************
	// Animation
	//**************************
	public void playAnimation(string anim, float normalisedTime = 0)
	{
		// StopAll halts other clips, and the start point is then set as a fraction of the clip,
		// from 0 to 1.
		animation.Play(anim, PlayMode.StopAll);
		animation[anim].normalizedTime = normalisedTime;

		// Recorded so LateUpdate can tell that the wave was the last clip requested.
		animationName = anim;
	}
	
	private void LateUpdate()
	{
		// LateUpdate runs after animation each frame, so this fixed 180 degree yaw overrides any
		// rotation set earlier in the frame.
		if(animationName == "nina@wave")
		{
			lookAtAngle(180f);
		}
	}
	
	public void lookAt(Transform lookAtNode)
	{
		// Only yaw changes: the target's height is replaced with this object's own, so the model
		// stays upright.
		transform.LookAt(new Vector3(lookAtNode.position.x, transform.position.y, lookAtNode.position.z));
	}
	
	public void lookAtAngle(float angle)
	{
		// Sets the world rotation to a pure yaw, discarding any tilt.
		transform.eulerAngles = new Vector3(0,angle,0);
	}
	
}


/// <summary>
/// Holds an avatar name and a tag so the avatar can be applied later by Do.
/// </summary>
public class SetAvatarOnGirl
{
	private string _avatar;
	public string avatar
	{
		get { return _avatar; }
	}
	
	private string _girl;
	public string girl
	{
		get { return _girl; }
	}
	
	//constructor
	public SetAvatarOnGirl(string avatar_, string girl_)
	{
		_avatar = avatar_;
		_girl = girl_;
	}
	
	public void Do()
	{
		Debug.Log("SetAvatarOnGirl: Do");
		// The girl string is used as a tag; the first object found with it has the Girl on it or
		// below it updated.
		GameObject obj = GameObject.FindWithTag(_girl);
		if(obj != null)
		{
			Girl g = obj.GetComponentInChildren<Girl>();
			g.SetAvatar(_avatar);
		}
		else
			Debug.LogWarning(_girl + " not found");
	}
}
