using System.Collections.Generic;
using UnityEngine;
using TorroNor;

/// <summary>
/// Sounds and music. Nothing is played here: the facade keeps the state and logs each sound and
/// track with its volume, and nothing while all sound is off. A track fades in over ticks.
/// </summary>
public class AudioFacade : Neuron
{
	private bool _allSoundsEnabled = true;
	private string _music;
	private float _musicVolume;
	private float _fade = 1;
	private float _fadeTime;

	public float musicVol = 1;

	public AudioFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<AudioFacade>.Register(this);
	}

	public bool areAllSoundsEnabled { get { return _allSoundsEnabled; } }

	/// <summary>The volume the track is heard at: its own, faded in, times musicVol; 0 while sound is off.</summary>
	public float musicVolume { get { return _allSoundsEnabled && _music != null ? _musicVolume * _fade * musicVol : 0; } }

	public void PlaySound(string sound, float volume = 1)
	{
		if (!_allSoundsEnabled || string.IsNullOrEmpty(sound))
			return;
		Debug.Log("Sound: " + sound + " at volume " + volume);
	}

	public void StartMusic(string track, float fadeTime, float volume, bool loop = true)
	{
		_music = track;
		_musicVolume = volume;
		_fadeTime = fadeTime;
		_fade = fadeTime > 0 ? 0 : 1;
		if (_allSoundsEnabled)
			Debug.Log("Music: " + track + " at volume " + volume * musicVol + (loop ? ", looped" : ""));
	}

	public void ToggleAllSound()
	{
		_allSoundsEnabled = !_allSoundsEnabled;
		Debug.Log("All sound " + (_allSoundsEnabled ? "on" : "off"));
	}

	/// <summary>Asks for the ticks that fade the music in.</summary>
	public void RegisterTick()
	{
		TorroNorBehaviour.RegisterTick(this);
	}

	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		if (messageItem.getName() == TICK_STRING && _fade < 1)
			_fade = Mathf.Min(1, _fade + Time.deltaTime / _fadeTime);
	}
}

/// <summary>
/// Metrics: the data set for a metric is logged with it, then cleared.
/// </summary>
public class TrackingFacade : Neuron
{
	private Dictionary<string, string> _data = new Dictionary<string, string>();

	public TrackingFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<TrackingFacade>.Register(this);
	}

	public static void StaticInitialise()
	{
		NeuronFactoryStore.add<TrackingFacade>("TrackingFacade");
	}

	public void setMetricData(string key, string value)
	{
		_data[key] = value;
	}

	public void LogCustomMetric(string metric)
	{
		List<string> data = new List<string>();
		foreach (KeyValuePair<string, string> pair in _data)
			data.Add(pair.Key + "=" + pair.Value);
		Debug.Log("Metric: " + metric + " {" + string.Join(", ", data.ToArray()) + "}");
		_data.Clear();
	}
}
