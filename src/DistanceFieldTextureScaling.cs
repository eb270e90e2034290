/*
 * Writes the main texture's size and reciprocals into _TexturePixelScaling, e.g. 256 by 128 gives
 * (256, 128, 1/256, 1/128).
 */
using UnityEngine;

public class DistanceFieldTextureScaling : MonoBehaviour
{
	public static void Adjust(Material mat)
	{
		if (mat == null)
			return;

		Texture mainTex = mat.GetTexture("_MainTex");

		if (mainTex == null)
			return;

		mat.SetVector("_TexturePixelScaling", new Vector4(mainTex.width, mainTex.height, 1.0f / mainTex.width, 1.0f / mainTex.height));
	}

	void Start()
	{
		Adjust(renderer.material);
	}
}
