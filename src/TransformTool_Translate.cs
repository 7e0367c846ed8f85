/*
 * A translation tool that uses the base tool's handle-driven behaviour without changes.
 */
using UnityEngine;

public class TransformTool_Translate : TransformTool_Base
{

}
