/*
 * Exposes a Neuron's x and y values as a cached Vector2 and rereads both whenever the node reports
 * a change.
 */
using System;
using UnityEngine;
using TorroNor;

using TorroNorMath = TorroNor.Math;

public class GUIVector2 : Neuron
{
    private Vector2 _vector;
    private bool _refreshEnabled = true;
    
    public GUIVector2(Neuron parent, CreationParameters parameters) : base(parent, parameters)
    {
        RefreshVectorValue();
    }

    public Vector2 vector
    {
        get
        {
            return _vector;
        }
        set
        {
            SetVectorValue(value);
        }
    }

    public float x
    {
        get 
        {
            return _vector.x;
        }
        // Writes only the node value; the cached vector follows when onChange runs.
        set 
        {
            setValue("x", value);
        }
    }

    public float y
    {
        get 
        {
            return _vector.y;
        }
        set 
        {
            setValue("y", value);
        }
    }
        
    /// <summary>
    /// Refresh is off while x and y are written one at a time, so an onChange between the writes
    /// cannot cache a pair with only x updated. The cache is then set to the full value directly.
    /// </summary>
    private void SetVectorValue(Vector2 value)
    {
        _refreshEnabled = false;
       
        x = value.x;
        y = value.y;
        
        _refreshEnabled = true;
        _vector = value;
    }
    
    private void RefreshVectorValue()
    {
        _vector = new Vector2(getNumber("x"), getNumber("y"));
    }
    

    
    override public bool onChange(string changePath)
    {
        if(_refreshEnabled)
            RefreshVectorValue();
        
        return false;
    }
}
