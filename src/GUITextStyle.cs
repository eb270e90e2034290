/*
 * Holds the materials drawn with one GUIEd_TextStyle and copies the style's edge, outline and glow
 * settings into their shader properties. AddMaterial keeps one entry per material name, and
 * ConfigureShaders drops destroyed entries and pushes the current values to the rest. Style values
 * reach the materials only when ConfigureShaders runs.
 */
using TorroNor;

using System;
using System.Collections.Generic;

using UnityEngine;

public class GUITextStyle
{
    private GUIEd_TextStyle _textStyle;
    
    BetterList<Material> _materials = new BetterList<Material>(16);
    
	public GUITextStyle(GUIEd_TextStyle textStyle)
	{
        _textStyle = textStyle;
	}

    public String getName()
    {
        return _textStyle.name;
    }
    
    /// <summary>
    /// A new material replaces the first earlier entry with the same name and is appended at the
    /// end.
    /// </summary>
    public void AddMaterial(Material material)
    {
        // Always add most recent mat
        int i = 0;
        foreach (Material mat in _materials)
        {
            if (mat != null && mat.name == material.name)
            {
                _materials.RemoveAt(i);
                break;
            }
            i++;
        }

        _materials.Add(material);
    }

    public void RemoveMaterial(Material material)
    {
        _materials.Remove(material);
    }

    #region Effects and Shader Stuff
    
    /// <summary>
    /// x is the edge threshold and y the same minus the anti-alias width, e.g. edge 0.5 and aascale
    /// 0.1 give (0.5, 0.4, 0, 0).
    /// </summary>
    private Vector4 Edge
    {
        get
        {
            float edge = _textStyle.edge;
            float edgeMinusAA = edge - _textStyle.aascale;
            
            return new Vector4(edge, edgeMinusAA, 0.0f, 0.0f);
        }
    }
    
    /// <summary>
    /// Style values are scaled by 0.1, e.g. outline 5, outlinesize 2 and aascale 0.1 give (0.5,
    /// 1.2, 1.2, 1.1).
    /// </summary>
    private Vector4 Outline
    {
        get
        {
            float outline = _textStyle.outline * 0.1f;
            float outlineSize = 1.0f + _textStyle.outlinesize * 0.1f;
            float outlineAA = outlineSize;
            float outlineSizeMinusAA = outlineSize - _textStyle.aascale;
            
            return new Vector4(outline, outlineSize, outlineAA, outlineSizeMinusAA);
        }
    }

    private Color OutlineColor
    {
        get
        {
            return _textStyle.outlineColor;
        }
    }
    
    /// <summary>
    /// Turns the glow offset from pixels into texture units with V negated: glowx 4 and glowy 2 on
    /// a 256 by 128 texture give (0.015625, -0.015625). Without a texture the offsets pass through
    /// unchanged apart from the sign of V.
    /// </summary>
    private Vector4 Glow(Texture texture)
    {
        float offsetU = _textStyle.glowx / (texture == null ? 1.0f : texture.width);
        float offsetV = _textStyle.glowy / (texture == null ? -1.0f : -texture.height);
        
        float start = _textStyle.glowstart;
        float end = _textStyle.glowend;

        return new Vector4(offsetU, offsetV, start, end);
    }

    private Color GlowColor
    {
        get
        {
            return _textStyle.glowColor;
        }
    }
    
    public void ConfigureShaders()
    {
        if (_materials == null || _materials.Count == 0)
        {
            return;
        }
                
        int matCount = _materials.Count;
        int i = 0;
        // Runs once per original entry; i advances only past kept materials because RemoveAt
        // shifts the next one into slot i. Destroyed Unity objects compare equal to null, which is
        // how they are spotted.
        while(matCount > 0)
        {
            Material mat = _materials[i];
            if (mat != null)
            {
                ConfigureShader(mat);
                i++;
            }
            // Destroyed material, e.g. on screen close
            else
            {
                _materials.RemoveAt( i );
            }
            --matCount;
        }

    }
    
    private void ConfigureShader (Material material)
    {
        material.SetVector("_Edge", Edge);
        material.SetVector("_Outline", Outline);
        material.SetVector("_Glow", Glow(material.GetTexture("_MainTex")));
        
        material.SetColor("_OutlineColor", OutlineColor);
        material.SetColor("_GlowColor", GlowColor);
    }
    
    #endregion
}
