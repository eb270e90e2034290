/*
 * Draws a coloured sphere of the set radius at this object's position in the editor's scene view.
 */
using UnityEngine;

public class SphereGizmo : MonoBehaviour
{
	public Color colour = Color.red;
	
	public float size = 0.3f;
	
	void OnDrawGizmos()
	{
		Gizmos.color = colour;
		Gizmos.DrawSphere(transform.position, size);
	}
}
