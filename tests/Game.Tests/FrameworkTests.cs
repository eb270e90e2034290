/*
 * Exercises the Neuron node tree without booting the game. Each test builds its tree from XML,
 * where the element name picks the node type and the name attribute, or else the element name,
 * becomes the child's name. The tests cover reading values and paths, the two kinds of merge,
 * round trips through serialize, setValue, colour nodes, local saving and loading of persistent
 * facades, synapse messages and a collection keyed by type. Failures are read back from Play.Log.
 */
using System.Collections.Generic;
using TorroNor;
using UnityEngine;
using Xunit;

/// <summary>
/// The node-tree framework's rules, and the nodes of the game that rest on them.
/// </summary>
public class FrameworkTests
{
	public FrameworkTests()
	{
		// Each test gets a quiet Play setup and a Boot object carrying FriendsApplicationBinder in
		// place of the full game boot.
		Play.Quiet();
		new GameObject("Boot").AddComponent<FriendsApplicationBinder>();
	}

	[Fact]
	public void Xml_BuildsTypedNodesWithValuesAndChildren()
	{
		Neuron root = Neuron.generate("<root><color name=\"tint\" r=\"0.5\"/><GameItemFacade/><thing size=\"3\">text<inner>7</inner></thing></root>");
		// Known element names give typed nodes (root, color, GameItemFacade), and an unknown one
		// such as thing stays a plain Neuron.
		Assert.IsType<TorroNorRoot>(root);
		Assert.IsType<ColorNeuron>(root.getChild("tint"));
		Assert.IsType<GameItemFacade>(root.getChild("GameItemFacade"));
		Neuron thing = root.getChild("thing");
		Assert.Equal(typeof(Neuron), thing.GetType());
		Assert.Equal("text", thing.Text);
		Assert.Equal(3, thing.getNumber("size"));
		// A child element's text is read as a number through a slash path, so thing/inner gives 7.
		Assert.Equal(7, root.getNumber("thing/inner"));
		Assert.Equal("/thing/inner", root.getNeuron("thing/inner").getPath());
		// A leading slash resolves from the tree's root, and ".." steps back to the parent.
		Assert.Same(root.getChild("tint"), thing.tryGetNeuron("/tint"));
		Assert.Same(thing, thing.tryGetNeuron("inner/.."));
		Assert.Null(root.tryGetNeuron("thing/missing"));
		Assert.Null(root.getChild("missing"));
		// A missing child returns null, and getChild logs that the child is missing.
		Assert.Contains("has no child missing", Play.Log.ToString());
	}

	[Fact]
	public void Merge_OfXmlKeepsValuesAndOfANodeCopiesThem()
	{
		Neuron node = Neuron.generate("<node a=\"1\"><b>2</b></node>");
		node.merge("<node a=\"9\" c=\"3\"><b>8</b><d e=\"4\"/></node>");
		// Merging XML only adds what is missing: a stays 1 and b stays 2, while c and d/e are
		// added.
		Assert.Equal(1, node.getNumber("a"));
		Assert.Equal(2, node.getNumber("b"));
		Assert.Equal(3, node.getNumber("c"));
		Assert.Equal(4, node.getNumber("d/e"));
		Neuron other = Neuron.generate("<node a=\"5\"><color name=\"tint\" r=\"0\" g=\"1\" b=\"0\" a=\"1\"/></node>");
		node.merge(other);
		// Merging a node instead overwrites matching values (a becomes 5), keeps the others, and
		// copies its colour child as a typed ColorNeuron.
		Assert.Equal(5, node.getNumber("a"));
		Assert.Equal(2, node.getNumber("b"));
		Assert.IsType<ColorNeuron>(node.getChild("tint"));
		Assert.Equal(Color.green, ((ColorNeuron)node.getChild("tint")).color);
	}

	[Fact]
	public void Serialize_ReadsBackAsTheSameTree()
	{
		Neuron root = Neuron.generate("<root><node name=\"Item Statistics\"><node name=\"Bar A\" price=\"3\"/></node><color name=\"tint\" hash=\"#FF000080\"/><node name=\"link\" ref=\"/tint\"/></root>");
		// Both formats must read back as the same tree.
		foreach (Neuron.SerializationFormatting format in new[] { Neuron.SerializationFormatting.Indented, Neuron.SerializationFormatting.Compact })
		{
			Neuron copy = Neuron.generate(root.serialize(format));
			Assert.Equal(3, copy.getNumber("Item Statistics/Bar A/price"));
			// The hash's last byte is alpha, so 80 hex gives 128/255.
			Assert.Equal(new Color(1, 0, 0, 128 / 255f), ((ColorNeuron)copy.getChild("tint")).color);
			// The copy's reference resolves to the copy's own tint node, not to the original's.
			Assert.Same(copy.getChild("tint"), copy.getNeuronRef("link"));
		}
	}

	[Fact]
	public void SetValue_CreatesThePathAndTellsTheNode()
	{
		Neuron vector = Neuron.generate("<vector2 x=\"1\" y=\"2\"/>");
		Assert.Equal(new Vector2(1, 2), ((GUIVector2)vector).vector);
		// Setting the y value is passed on to the GUIVector2, which updates its vector.
		vector.setValue("y", 5f);
		Assert.Equal(new Vector2(1, 5), ((GUIVector2)vector).vector);
		((GUIVector2)vector).vector = new Vector2(3, 4);
		// The reverse also holds: assigning the vector writes its x back as a node value.
		Assert.Equal(3, vector.getNumber("x"));
		// A path whose nodes do not exist yet is created as it is set.
		vector.setValue("deep/er", true);
		Assert.True(vector.getBoolean("deep/er"));
	}

	[Fact]
	public void ColorNeuron_KeepsChannelsAndHashInStep()
	{
		ColorNeuron bytes = (ColorNeuron)Neuron.generate("<color r=\"255\" g=\"0\" b=\"51\" a=\"255\" byte=\"True\"/>");
		// With byte set, channels are read as 0 to 255 and divided by 255, so 51 becomes 0.2.
		Assert.Equal(new Color(1, 0, 0.2f, 1), bytes.color);
		Assert.Equal("#FF0033FF", bytes.hash);
		ColorNeuron defaults = (ColorNeuron)Neuron.generate("<color g=\"0\"/>");
		// Missing channels default to 1, so only g=0 gives (1, 0, 1, 1).
		Assert.Equal(new Color(1, 0, 1, 1), defaults.color);
		defaults.r = 0;
		// Changing a channel rewrites the hash as uppercase RRGGBBAA.
		Assert.Equal("#0000FFFF", defaults.hash);
		defaults.hash = "#00FF00FF";
		Assert.Equal(Color.green, defaults.color);
		// Setting the hash updates the colour and the g value alike.
		Assert.Equal(1, defaults.getNumber("g"));
		// The leading # and the alpha pair may be left out; alpha then defaults to 1.
		Assert.Equal(new Color(1, 0, 0, 1), ColorNeuron.HashToColor("FF0000"));
	}

	[Fact]
	public void LocalSave_SavesAFacadeAndLoadsItBack()
	{
		Neuron root = Neuron.generate("<root><SaveDataFacade><node name=\"PlayerDataFacade\"/></SaveDataFacade><PlayerDataFacade music=\"True\" sfx=\"True\"/><UserAccountFacade/></root>");
		PlayerDataFacade player = (PlayerDataFacade)root.getChild("PlayerDataFacade");
		// The facade is initialised first, before it is toggled or saved.
		player.onMessage(Neuron.generate("<node name=\"" + Neuron.INITIALISE_STRING + "\"/>"), null);
		player.ToggleMusic();
		player.Save();
		// Save writes the toggled music value into the local save data.
		Assert.Contains("music=\"False\"", SaveDataFacade.GetLocalSaveData());
		player.ToggleMusic();
		Neuron load = Neuron.generate("<load><node name=\"node\"/></load>");
		load.getChild("node").NeuronRef = player;
		// The load message names the node to restore by reference. Loading brings back the saved
		// False over the later toggle.
		Facades<SaveDataFacade>.Instance.onMessage(load, null);
		Assert.False(player.MusicOn);

		Neuron fresh = Neuron.generate("<root><SaveDataFacade><node name=\"PlayerDataFacade\"/></SaveDataFacade><PlayerDataFacade music=\"True\" sfx=\"True\"/></root>");
		((PersistentFacade)fresh.getChild("PlayerDataFacade")).Load();
		Assert.Equal("False", fresh.getText("PlayerDataFacade/music"));

		// Only facades listed under SaveDataFacade can be saved. UserAccountFacade is not listed,
		// so Save returns false and logs why.
		Assert.False(Facades<SaveDataFacade>.Instance.Save(root.getChild("UserAccountFacade")));
		Assert.Contains("Save data does not contain UserAccountFacade", Play.Log.ToString());
		SaveDataFacade.ClearLocalSaveData();
		Assert.Equal(string.Empty, SaveDataFacade.GetLocalSaveData());
	}

	[Fact]
	public void PlayerData_TogglesByMessageAndSendsItsSynapses()
	{
		// The only synapse fires on sfx changes. It sends "save" to SaveDataFacade with a node
		// that refers back to this facade.
		Neuron root = Neuron.generate("<root><SaveDataFacade><node name=\"PlayerDataFacade\"/></SaveDataFacade>"
			+ "<PlayerDataFacade music=\"True\" sfx=\"True\"><synapse name=\"onSfxChanged\" ref=\"/SaveDataFacade\">save<node name=\"node\" ref=\"/PlayerDataFacade\"/></synapse></PlayerDataFacade></root>");
		PlayerDataFacade player = (PlayerDataFacade)root.getChild("PlayerDataFacade");
		player.onMessage(Neuron.generate("<node name=\"" + Neuron.INITIALISE_STRING + "\"/>"), null);
		// Initialising registers this facade as the shared instance.
		Assert.Same(player, Facades<PlayerDataFacade>.Instance);
		player.onMessage(Neuron.generate("<toggleMusic/>"), null);
		Assert.False(player.MusicOn);
		// Toggling music by message changes it, but nothing is saved because no synapse listens
		// for music.
		Assert.Equal(string.Empty, SaveDataFacade.GetLocalSaveData());
		player.onMessage(Neuron.generate("<toggleSfx/>"), null);
		Assert.False(player.SfxOn);
		// Toggling sfx fires the synapse, so the new value reaches the local save data.
		Assert.Contains("sfx=\"False\"", SaveDataFacade.GetLocalSaveData());
	}

	[Fact]
	public void Achievement_LogsItsName()
	{
		new GameObject("Notice").AddComponent<AchievementNotification>().OnAchievementComplete(Neuron.generate("<node achievementName=\"First Party\"/>"));
		Assert.Contains("Achievement First Party Completed", Play.Log.ToString());
	}

	[Fact]
	public void KeyedByType_FindsByTypeAndRefusesTwoOfOne()
	{
		DTKeyedByTypeCollection<object> items = new DTKeyedByTypeCollection<object>(new object[] { "text", 3, new List<int>() });
		// int is found at index 1. IList matches the List<int> at index 2, because a stored item
		// matches any type it can be assigned to. An absent type gives -1.
		Assert.Equal(1, items.GetIndexForKey<int>());
		Assert.Equal(2, items.GetIndexForKey<System.Collections.IList>());
		Assert.Equal(-1, items.GetIndexForKey<float>());
		Assert.Equal("text", items.Find<string>());
		// Adding a second string is refused, since that type already has an item.
		Assert.Throws<System.ArgumentException>(() => items.Add("other"));
		// Remove returns the item it took out.
		Assert.Equal(3, items.Remove<int>());
		Assert.Equal(2, items.Count);
		Assert.Single(items.RemoveAll<string>());
		// Finding an absent type gives null.
		Assert.Null(items.Find<string>());
	}
}
