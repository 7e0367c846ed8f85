/*
 * Plain holder for four string lists describing a material: common entries, keywords, properties
 * and shader passes.
 */
using System.Collections.Generic;

namespace DeveloperTools
{
    public class MaterialData
    {
      public List<string> common;
      public List<string> keywords;
      public List<string> properties;
      public List<string> shaderPasses;
    }
}
