using UnityEngine;

/// <summary>
/// Holds an item reference for a location; it has no behaviour of its own.
/// </summary>
public class ItemLocator : MonoBehaviour
{
	public GameObject item;
	
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
	
	void LateUpdate()
	{
	}
}
