/*
 * Reads and writes the four corner colours of a GUIEd_Object, plus one alpha shared by all four
 * corners.
 */
using UnityEngine;

using TorroNor;

public class GUIVertexColours
{
    private GUIEd_Object _o;
    public GUIVertexColours(GUIEd_Object o)
    {
        _o = o;
    }
    public Color topLeft
    {
        set { _o.topLeft = value; }
        get { return _o.topLeft; }
    }
    public Color topRight
    {
        set { _o.topRight = value; }
        get { return _o.topRight; }
    }
    public Color bottomLeft
    {
        set { _o.bottomLeft = value; }
        get { return _o.bottomLeft; }
    }
    public Color bottomRight
    {
        set { _o.bottomRight = value; }
        get { return _o.bottomRight; }
    }

    /// <summary>
    /// Reading gives the largest corner alpha, e.g. corners of 0.2, 0.8, 0.5 and 1 give 1; setting
    /// gives every corner that alpha and keeps each corner's RGB.
    /// </summary>
    public float alpha
    {
        get
        {
            return Mathf.Max(
                topLeft.a,
                topRight.a,
                bottomLeft.a,
                bottomRight.a);
        }

        set
        {
            // Color is a struct, so each corner is copied, changed and written back; changing a
            // getter's result would not reach the object.
            Color tl = _o.topLeft;
            tl.a = value;
            _o.topLeft = tl;
            
            Color tr = _o.topRight;
            tr.a = value;
            _o.topRight = tr;
            
            Color bl = _o.bottomLeft;
            bl.a = value;
            _o.bottomLeft = bl;
            
            Color br = _o.bottomRight;
            br.a = value;
            _o.bottomRight = br;
        }
    }
}
