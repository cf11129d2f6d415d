/*
 * Swaps the tile renderer's shader for the assigned fallback shader.
 */
using UnityEngine;

public class TileMaterial : MonoBehaviour 
{
	public Shader IPhone4FallbackMaterial;
	public Renderer TileRenderer;

	void Start () 
	{
	}

	void FallbackMaterial()
	{
		TileRenderer.material.shader = IPhone4FallbackMaterial;
	}
}
