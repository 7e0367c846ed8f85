/*
 * A standard handle that inherits all grab and delta behaviour from the base handle.
 */
using UnityEngine;

public class TransformTools_Handles_Standard : TransformTools_Handles_Base
{
}
