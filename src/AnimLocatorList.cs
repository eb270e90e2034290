/*
 * Collects the AnimLocators on this object and its children once, at Start.
 */
using UnityEngine;

public class AnimLocatorList : MonoBehaviour
{
	[HideInInspector]
	public AnimLocator[] animLocators;
	
	void Start()
	{
		animLocators = transform.GetComponentsInChildren<AnimLocator>();
	}
}
