/// <summary>
/// An axis scale handle that relies entirely on the base handle's grab and delta behaviour.
/// </summary>
public class TransformTools_Handles_Scale_Axis : TransformTools_Handles_Base 
{
	
}
