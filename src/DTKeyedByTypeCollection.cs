/*
 * Keeps items keyed by their runtime type, so each concrete type can appear at most once. The
 * generic lookups scan in insertion order and test with is, so a base class or interface finds the
 * first item that matches rather than needing an exact key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TorroNor;

public class DTKeyedByTypeCollection<TItem> : System.Collections.ObjectModel.KeyedCollection<System.Type, TItem>
{
    public DTKeyedByTypeCollection()
    {
    }
    
    public DTKeyedByTypeCollection(IEnumerable<TItem> items)
    {
        foreach(TItem item in items)
            Add(item);
    }
	
    public int GetIndexForKey<T>()
    {
        int index = 0;
        foreach(TItem item in this)
        {
            if(item is T)
            {
                return index;
            }
            index++;
        }
        return -1;
    }

    /// <summary>
    /// The key is the concrete type, so adding a second item of the same type throws, as
    /// KeyedCollection does for duplicate keys.
    /// </summary>
    protected override Type GetKeyForItem(TItem item)
    {
        return item.GetType();
    }

    public T Find<T>()
    {
        foreach(TItem item in this)
        {
            if(item is T)
            {
                return (T)(object)item;
            }
        }
        return default(T);
    }
    
    public Collection<T> FindAll<T>()
    {
        Collection<T> result = new Collection<T>();
        foreach(TItem item in this)
        {
            if(item is T)
            {
                result.Add((T)(object)item);
            }
        }
        return result;
    }

    protected override void InsertItem(int index, TItem kind)
    {
        base.InsertItem(index, kind);
    }

    protected override void SetItem(int index, TItem kind)
    {
        base.SetItem(index, kind);
    }

    public T Remove<T>()
    {
        foreach(TItem item in this)
        {
            if(item is T)
            {
                Remove(item);
                return (T)(object)item;
            }
        }
        return default(T);
    }
    
    public Collection<T> RemoveAll<T>()
    {
		// Matches are gathered first and removed afterwards, because removing items while
		// enumerating this collection would break the loop.
		Collection<T> result = FindAll<T>();
		foreach(T item in result)
			Remove((TItem)(object)item);
		return result;
    }
}
