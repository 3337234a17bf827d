/*
 * ScriptableObject holding an atlas texture, its source textures and matching UV rectangles.
 */
using System.Collections.Generic;
using UnityEngine;

public class AtlasBuilder : ScriptableObject
{
	public Texture2D Atlas;
	public List<Texture2D> List;
	public List<Rect>      UV;

	public void Build()
	{
	}
}
