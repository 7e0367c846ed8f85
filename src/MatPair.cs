using UnityEngine;

using Siccity.GLTFUtility;

public class MatPair
{
	static ShaderSettings shaderSettings = new ShaderSettings();

	public Material standard;
	public Material transparent;

	public MatPair(Material standard)
	{
		this.standard = standard;
		MakeTransparent(standard);
	}

	void MakeTransparent(Material standard)
	{
		// If the material is already transparent, just set transparent to the given material
		if(IsTransparent(standard))
		{
			Debug.Log(standard.name + " is transparent", standard);
			transparent = standard;
			return;
		}

		// Otherwise, create a duplicate and set its mode to transparent
		transparent = new Material(standard);
		transparent.name = standard.name + "TRANS";

		// Set the duplicate's rendering mode
		if(standard.shader == shaderSettings.Metallic)
			transparent.shader = shaderSettings.MetallicBlend;
		else if(standard.shader == shaderSettings.Specular)
			transparent.shader = shaderSettings.SpecularBlend;
		else if(standard.shader == Shader.Find("Standard"))
			StandardShaderUtils.ChangeRenderMode(transparent, StandardShaderUtils.BlendMode.Transparent);
		
		Debug.Log("Created transparent " + transparent.name, transparent);
	}

	// Returns true if the material is already transparent
	bool IsTransparent(Material material)
	{
		return 	standard.shader == shaderSettings.MetallicBlend ||
				standard.shader == shaderSettings.SpecularBlend ||
				material.shader == Shader.Find("Standard") && 
				StandardShaderUtils.IsRenderMode(material, StandardShaderUtils.BlendMode.Transparent);
	}
}
