/*
 * Builds a name-keyed dictionary of CarouselItem components from the items array on Awake, taking
 * the component from each object or, failing that, from an ItemSpawner's parlourItem. It then
 * shows, hides or sets the layer of those items, either all at once or one by name. Showing snaps
 * an item to this object's position and rotation before making it visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarouselItems : MonoBehaviour {
	public GameObject[] items;
	private Carousel _carousel;
	/// <summary>
	/// Filled only in Awake and keyed by each CarouselItem's name; Add throws if two items share a
	/// name.
	/// </summary>
	public Dictionary<string, CarouselItem> itemDictionary = new Dictionary<string, CarouselItem>();
	
	/// <summary>
	/// Counts the configured items array, not the dictionary, so it can exceed the dictionary size
	/// when some objects yield no CarouselItem.
	/// </summary>
	public int count
	{
		get
		{
			return items.Length;
		}
	}

	public void Awake()
	{
		for( int i = 0; i < items.Length; i++ )
		{
			CarouselItem item = items[i].gameObject.GetComponent<CarouselItem>();
			ItemSpawner itemSpawner = items[i].gameObject.GetComponent<ItemSpawner>();
			if (item == null && itemSpawner != null)
			{
				// The as-cast gives null when parlourItem is not a CarouselItem, and such an
				// object is then left out of the dictionary.
				item = itemSpawner.parlourItem as CarouselItem;
			}

			if( item != null ) itemDictionary.Add( item.name, item );
		}
	}
	
	
	public void Start()
	{
	}
	
	public virtual void ShowItem( CarouselItem item )
	{
		item.transform.position = this.transform.position;
		item.transform.rotation = this.transform.rotation;
		item.visible = true;
	}
	
	public virtual void HideItem( CarouselItem item )
	{
		item.visible = false;
		if(item.particles != null)
		{
			// Hiding also drops the particles reference; position is left where ShowItem put it.
			item.particles = null;
		}
	}

	private void LayerItem(CarouselItem item, int layer)
	{
		item.layer = layer;
	}
	
	public void Show()
	{
		bool done = false;
		if( count == 0 ) return;
		// The enumerator is advanced once before the loop and again at the end of each pass, so
		// each entry is visited once.
		Dictionary<string,CarouselItem>.Enumerator i = itemDictionary.GetEnumerator();
		i.MoveNext();
		while( !done )
		{
			CarouselItem item = i.Current.Value;
			if( item != null )
			{
				ShowItem( item ); 
			}
			done = !i.MoveNext();
			
		}
	}
	
	public void Show( string name )
	{
		// Indexing the dictionary directly makes an unknown name throw KeyNotFoundException rather
		// than return null.
		CarouselItem item = itemDictionary[ name ];
		if( item != null ) ShowItem( item );
	}
	
	public void Hide()
	{
		bool done = false;
		if( count == 0 ) return;
		Dictionary<string,CarouselItem>.Enumerator i = itemDictionary.GetEnumerator();
		i.MoveNext();
		while( !done )
		{
			CarouselItem item = i.Current.Value;
			if( item != null ) HideItem( item ); 
			done = !i.MoveNext();	
		}
	}
	
	public void Hide( string name )
	{
		CarouselItem item = itemDictionary[ name ];
		if( item != null ) HideItem( item );
	}
	
	public CarouselItem this[ string name ]
	{
		get
		{
			return itemDictionary[ name ];	
		}
	}

	public void Layer(int layer)
	{
		bool done = false;
		if (count == 0) return;
		Dictionary<string, CarouselItem>.Enumerator i = itemDictionary.GetEnumerator();
		i.MoveNext();
		while (!done)
		{
			CarouselItem item = i.Current.Value;
			if (item != null) LayerItem(item, layer);
			done = !i.MoveNext();
		}
	}

	public void Layer(string name, int layer)
	{
		CarouselItem item = itemDictionary[name];
		if (item != null) LayerItem(item, layer);
	}
}
