/*
 * Redraws a 32 by 32 texture every frame with the intersection of a circle field and a rotating
 * half-plane field. It shows the result as red with alpha on its own material and as grey on the
 * comparison object, and the OnGUI slider sets range.
 */
using UnityEngine;

public class DistanceFieldTester : MonoBehaviour {
	
	public GameObject comparison;
	
	float range = 2.0f;
	float radius = 12.0f;
	Texture2D tex, tex2;
	
	void Update()
	{
		// Made once and drawn again every frame.
		if (tex == null)
		{
			tex = new Texture2D(32,32, TextureFormat.ARGB32,true);
			tex2 = new Texture2D(32,32, TextureFormat.ARGB32,true);
		}
		
		gameObject.renderer.material.mainTexture = tex;
		
		// for each px in Texture
		for(int i = 0; i < tex.height; i++)
		{
			for(int j = 0; j < tex.width; j++ )
			{
				Vector2 pos = new Vector2(j - tex.height/2,i - tex.height/2);
				
				// CIRCLE FIELD
				float r = radius - pos.magnitude;
				// r is in pixels and the ramp from 0 to 1 spans 1/range pixels around the circle's
				// edge, e.g. range 2 gives a half-pixel-wide edge; range 0 makes every pixel 0.5.
				float circleField = Mathf.Clamp01( r * range + 0.5f );
				
				// LINE FIELD
				Vector2 normal = new Vector2(Mathf.Cos(Time.time), Mathf.Sin(Time.time));
				float lineDistance = Vector2.Dot(pos, normal);
				float lineField = Mathf.Clamp01( lineDistance * range + 0.5f );
				
				// FIELD INTERSECTION
				float finalField = Mathf.Min(circleField, lineField);
				
				Color col 	= new Color(0.5f,0,0,finalField);
				Color col2 	= new Color(finalField, finalField, finalField, 1 );
				
				tex.SetPixel(j, i, col);
				tex2.SetPixel(j, i, col2);
			}
		}
		
		tex.Apply();
		tex2.Apply();
		
		gameObject.renderer.material.mainTexture = tex;
		comparison.renderer.material.mainTexture = tex2;
		
	}
	
	void OnGUI() {
		
		range = GUI.HorizontalSlider(new Rect(25, 25, 100, 30), range, 0.0f, 2.0f);
		
	}
	
}
