// Stand-in for Siccity.GLTFUtility's ShaderSettings (the [Serializable] class): the shaders the
// importer gives opaque and transparent materials, read by MatPair and TransformableObject.
using System;
using UnityEngine;

namespace Siccity.GLTFUtility
{
    [Serializable]
    public class ShaderSettings
    {
        public Shader Metallic { get; set; } = Shader.Find("GLTFUtility/Standard (Metallic)");
        public Shader MetallicBlend { get; set; } = Shader.Find("GLTFUtility/Standard Transparent (Metallic)");
        public Shader Specular { get; set; } = Shader.Find("GLTFUtility/Standard (Specular)");
        public Shader SpecularBlend { get; set; } = Shader.Find("GLTFUtility/Standard Transparent (Specular)");
    }
}
