/*
 * Settings for one time of day. Init finds each object tagged objectsTag and hides it, and
 * objectsEnabled then shows or hides that same set, so Init must run first.
 */
using System;
using UnityEngine;

[Serializable]
public class TimeOfDayData 
{
	public TimeOfDay timeOfDay;
	public Texture2D lightmap;
	public Color fogColor;
    public float fogDistance;
	public Color ambientLight;
	public LightProbes lightProbes;
	public string objectsTag;
	public Material skybox;
	private GameObject[] objects;
	
	public void Init()
	{
		objects = GameObject.FindGameObjectsWithTag(objectsTag);
		foreach(GameObject o in objects)
			o.SetActive(false);
	}
	
	public bool objectsEnabled
	{
		set 
		{
			foreach(GameObject o in objects)
				o.SetActive(value);
		}
	}
}
