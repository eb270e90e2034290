/*
 * Checks that an avatar saved in an account's state file comes back onto the player's girl under a
 * German culture, where the decimal separator is a comma. SavedAvatar captures Mia's save string
 * from a booted game and edits it. SignInWith then boots again as "ann" with that string written
 * as her state_common.xml and returns her girl. PlayerMesh looks up child meshes under the
 * player-tagged object's "nina_prefab" so the tests can check which meshes are active and what
 * colours their materials carry.
 */
using System;
using System.Globalization;
using System.IO;
using TorroNor;
using UnityEngine;
using Xunit;

/// <summary>
/// Avatars: saved with the account, loaded onto the player's girl, shown by her meshes; in a
/// locale whose decimal separator is a comma.
/// </summary>
public class AvatarTests : IDisposable
{
	/// <summary>
	/// Holds the culture in effect when this instance is built, so Dispose can put it back.
	/// </summary>
	private readonly CultureInfo culture = CultureInfo.CurrentCulture;

	public AvatarTests()
	{
		// xUnit builds a new instance for each test and disposes it afterwards, so every test runs
		// under de-DE and the culture never leaks into other classes.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
	}

	public void Dispose()
	{
		CultureInfo.CurrentCulture = culture;
	}

	/// <summary>Mia's avatar as it saves, with the bowl cut and a bow.</summary>
	private static string SavedAvatar()
	{
		Play.Boot();
		// Body part 0's mesh id 4 becomes 9 and the empty hair-accessory element gets A_Bow; the
		// first test expects these to show as the H_Bowl_Cut hair and a bow mesh.
		return Facades<AvatarFacade>.Instance["Mia"].saveString()
			.Replace("<BP>0</BP><meshID>4</meshID>", "<BP>0</BP><meshID>9</meshID>").Replace("<ha></ha>", "<ha>A_Bow</ha>");
	}

	/// <summary>Starts the game signed in as ann, whose account holds the saved avatar; her girl.</summary>
	private static Girl SignInWith(string saved)
	{
		// The callback gets the data folder before the game starts, so ann's folder and state file
		// exist by the time her account loads.
		Play.Boot("ann", lufdata =>
		{
			Directory.CreateDirectory(Path.Combine(lufdata, "ann"));
			File.WriteAllText(Path.Combine(lufdata, "ann", "state_common.xml"), saved);
		});
		return GameObject.FindWithTag(GamesMaker.PLAYER_TAG).GetComponentInChildren<Girl>();
	}

	private static GameObject PlayerMesh(string name)
	{
		return GameObject.FindWithTag(GamesMaker.PLAYER_TAG).transform.Find("nina_prefab/" + name).gameObject;
	}

	[Fact]
	public void SavedAvatar_IsLoadedOntoThePlayersGirl()
	{
		string saved = SavedAvatar();
		Color skin = Facades<AvatarFacade>.Instance["Mia"].skinColor;
		Girl player = SignInWith(saved);
		// A loaded avatar is named "Custom", not after the avatar it was saved from.
		Assert.Equal("Custom", player.avatar.getName());
		Assert.Equal("H_Bowl_Cut", player.avatar.Hair.MeshName);
		Assert.True(PlayerMesh("H_Bowl_Cut").activeSelf);
		Assert.False(PlayerMesh("H_Ponytail").activeSelf);
		// The bow accessory shows its A_Bow_2 mesh and leaves A_Bow_1 hidden.
		Assert.True(PlayerMesh("A_Bow_2").activeSelf);
		Assert.False(PlayerMesh("A_Bow_1").activeSelf);
		// Compared to 2 decimal places, so a float that went through comma-formatted text must
		// still come back close.
		Assert.Equal(skin.r, player.avatar.skinColor.r, 2);
		Color top = Facades<AvatarFacade>.Instance["Mia"].Top.Color;
		Assert.Equal(top.g, PlayerMesh(player.avatar.Top.MeshName).renderer.material.GetColor("_ClothingColor").g, 2);
		Assert.Equal(player.avatar.skinColor, PlayerMesh("Head").renderer.materials[0].GetColor("_SkinColor"));
		// Changing the accessory afterwards hides the old bow mesh and shows the new one's _2
		// mesh.
		player.setHairAccessory("A_Starpin");
		Assert.False(PlayerMesh("A_Bow_2").activeSelf);
		Assert.True(PlayerMesh("A_Starpin_2").activeSelf);
	}

	[Fact]
	public void SavedAvatar_WithoutShoes_KeepsTheGirlsShoes()
	{
		string saved = SavedAvatar();
		// Cuts from the start of "<s>" through the end of "</s>", which is 4 characters long. For
		// example, with "<s>" at 10 and "</s>" at 30 it removes 24 characters, indexes 10 to 33.
		// If "<s>" is absent, IndexOf gives -1 and Remove throws.
		saved = saved.Remove(saved.IndexOf("<s>"), saved.IndexOf("</s>") + 4 - saved.IndexOf("<s>"));
		Girl player = SignInWith(saved);
		Assert.Equal("Custom", player.avatar.getName());
		Assert.Null(player.avatar.Shoes);
		// A missing shoes element loads as null shoes and raises no engine exception, and the rest
		// of the avatar still shows.
		Assert.Empty(Engine.exceptions);
		Assert.True(PlayerMesh("H_Bowl_Cut").activeSelf);
	}

	[Fact]
	public void LoadAvatar_WaitsForTheAvatarData()
	{
		string saved = SavedAvatar();
		LegoAPI.Instance.xmlStringLoaded = "<save>" + saved + "</save>";
		AvatarFacade facade = (AvatarFacade)Facades<TorroNorRoot>.Instance.add("<AvatarFacade name=\"Later\"><xml>avatars</xml></AvatarFacade>");
		// The new facade's avatar data is not loaded yet, so LoadAvatar returns false and keeps
		// the SetAvatarOnGirl request for later.
		Assert.False(facade.LoadAvatar(LegoAPI.Instance.xmlStringLoaded, new SetAvatarOnGirl("Custom", GamesMaker.PLAYER_TAG)));
		Girl player = GameObject.FindWithTag(GamesMaker.PLAYER_TAG).GetComponentInChildren<Girl>();
		player.avatarFacade = facade;
		Assert.Equal("Default", player.avatar.getName());
		// Sending the initialise message to the facade's xml child loads the data. Only after that
		// does the pending request put the "Custom" avatar on the girl.
		facade.getChild("xml").onMessage(Neuron.generate("<node name=\"" + Neuron.INITIALISE_STRING + "\"/>"), null);
		Assert.Equal("Custom", player.avatar.getName());
		// The girl holds the facade's own "Custom" item, not a copy.
		Assert.Same(facade["Custom"], player.avatar);
	}

	[Fact]
	public void SaveStrings_ReadBack()
	{
		Play.Boot();
		AvatarItem emma = Facades<AvatarFacade>.Instance["Emma"];
		ApparelItem top = (ApparelItem)Neuron.generate("<ApparelItem name=\"copy\"/>");
		// Writes Emma's top under the element name "t" and loads it into a fresh item, which must
		// report success.
		Assert.True(top.load(Neuron.generate(emma.Top.saveString("t"))));
		Assert.Equal(emma.Top.BodyPartID, top.BodyPartID);
		Assert.Equal(emma.Top.MeshName, top.MeshName);
		Assert.Equal(emma.Top.MaterialID, top.MaterialID);
		Assert.Equal(emma.Top.Color.b, top.Color.b, 4);
		// A "t" node whose only child is v with 2 is refused.
		Assert.False(top.load(Neuron.generate("<t><v>2</v></t>")));
		// Keeps the digits in their order and drops everything else.
		Assert.Equal("123", AvatarItem.ExtractNumbers("a1b2c3"));
	}
}
