/*
 * Names an animation for a spot and fetches the Girl named after this object, retrying the lookup
 * until one is found.
 */
using UnityEngine;

public class AnimLocator : MonoBehaviour
{
	public string animation;
	public bool randomTime = true;
	
	Girl _character;
	
	public Girl character
	{
		get
		{
			if(!_character)
				_character = GamesMaker.Instance.GetGirl(gameObject.name);
			
			return _character;
		}
	}
}
