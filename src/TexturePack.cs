/*
 * Reads a text map of named rectangles for a packed texture and scales them from the size the map
 * was written for, originalSize, to the texture's real size. Init must run first: it parses the
 * map into a name lookup and a name array that GetNames, HasRect and GetRect then serve.
 */
using System.Collections.Generic;
using UnityEngine;

public class TexturePack : MonoBehaviour
{
    public Texture2D texture = null;
    public TextAsset map = null;
    public Vector2 originalSize;
    private Dictionary<string, Rect> _rects;
    private string[] _names;
    
    /// <summary>
    /// Returns false when texture or map is missing, when either original size is zero, or when the
    /// parse count is not above zero.
    /// </summary>
    public bool Init()
    {
        if (texture == null || map == null)
            return false;

        if(originalSize.x == 0 || originalSize.y == 0)
        {
            Debug.LogWarning(name + " doesn't have original size set");
            return false;
        }

        return CalculateRects() > 0;
    }

    private int CalculateRects()
    {
        // Splitting on '\n' and '\r' separately turns each CRLF into an empty entry, which the
        // loop skips.
        string[] lines = map.text.Split(new char[]{'\n', '\r'});
        int lineCount = lines.Length;
        if (lineCount == 0)
            return 0;
        
        _rects = new Dictionary<string, Rect>(lineCount);

        // e.g. originalSize 2048 by 2048 on a 1024 by 1024 texture gives 0.5, so "button = 100 200
        // 64 32" becomes Rect(50, 100, 32, 16).
        float scaleX = texture.width / originalSize.x;
        float scaleY = texture.height / originalSize.y;
        
        foreach (string line in lines)
        {
            if (line.Length == 0)
                continue;

            string[] name_value = line.Split(new char[]{'='});
            if (name_value.Length != 2)
            {
                Debug.LogError("Texture Pack Parse Error: " + texture.name);
                --lineCount;
                continue;
            }

			string name = name_value[0].Trim();
			string value = name_value[1].Trim();
			string[] numbers = value.Split(new char[]{' '});
			
			float x, y, w, h;
			// Values must be separated by single spaces. A line with fewer than four values, or whose
			// first four do not parse, is dropped without a log.
			if(numbers.Length < 4
			   || !float.TryParse(numbers[0], out x)
			   || !float.TryParse(numbers[1], out y)
			   || !float.TryParse(numbers[2], out w)
			   || !float.TryParse(numbers[3], out h))
			{
				--lineCount;
				continue;
			}

            Rect rect = new Rect(scaleX * x, scaleY * y, scaleX * w, scaleY * h);
            // Dictionary.Add throws ArgumentException on a repeated name.
            _rects.Add(name, rect);
        }
        
        _names = new string[_rects.Count];
        int nameIdx = 0;
        foreach(KeyValuePair<string, Rect> kvp in _rects)
        {
            _names[nameIdx++] = kvp.Key;
        }

        // The count starts at the number of split entries and drops by one per rejected line;
        // blank entries are skipped without lowering it.
        return lineCount;
    }

    public string[] GetNames()
    {
        return _names;
    }
    
    public bool HasRect(string name)
    {
        if (_rects == null)
            return false;
        
        return _rects.ContainsKey(name);
    }
    
    public Rect GetRect(string name)
    {
        // Throws KeyNotFoundException for an unknown name; check HasRect first.
        return _rects[name];
    }
}
