/*
 * Holds the music and sound-effect on/off flags as child nodes and toggles them on message. The
 * initialise message must arrive first: it looks up the flags and the optional change signals and
 * registers the facade. Before that, the toggles and getters have no nodes to read.
 */
using TorroNor;
using UnityEngine;

public class PlayerDataFacade : PersistentFacade
{
    private Synapse _onMusicChanged;
    private Synapse _onSfxChanged;
	
    private Neuron _music;
    private Neuron _sfx;

    public PlayerDataFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
    {
    }

    void Initialise()
    {   
        Debug.Log("PlayerDataFacade: initialise. " + serialize());
        // The change signals are optional: as gives null when a child is missing or of another
        // type, and the toggles then skip sending.
        _onMusicChanged = tryGetChild("onMusicChanged") as Synapse;
        _onSfxChanged = tryGetChild("onSfxChanged") as Synapse;
		
		_music = getChild("music");
		_sfx = getChild("sfx");

        Facades<PlayerDataFacade>.Register(this);
    }

    public override void onMessage(Neuron messageItem, Neuron resultItem)
    {
        // The base handler runs first for every message; names not listed below are ignored here.
        base.onMessage(messageItem, resultItem);
        switch(messageItem.getName())
        {
            case INITIALISE_STRING:
                Initialise();
                break;
            case "toggleMusic":
                ToggleMusic();
                break;
            case "toggleSfx":
                ToggleSfx();
                break;
            default:
                break;
        }
    }
	
	public void ToggleMusic()
	{
		_music.Value.Bool = !_music.Value.Bool;
        if (_onMusicChanged != null)
            _onMusicChanged.Send();
	}
		
	public void ToggleSfx()
	{
		_sfx.Value.Bool = !_sfx.Value.Bool;
        if (_onSfxChanged != null)
            _onSfxChanged.Send();
	}
	
	public bool MusicOn
	{
		get
		{
			return _music.Value.Bool;	
		}
	}
	
	public bool SfxOn
	{
		get
		{
			return _sfx.Value.Bool;	
		}
	}
}
