/*
 * A rotation tool that uses the base tool's handle-driven behaviour unchanged.
 */
using UnityEngine;

public class TransformTool_Rotate : TransformTool_Base
{

}
