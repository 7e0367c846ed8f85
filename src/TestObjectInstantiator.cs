using UnityEngine;

// Temp class for developing. Allows us to pick an object to spawn
public class TestObjectInstantiator : MonoBehaviour
{
#region Editor Exposed
	public GameObject objectToInstantiate;
#endregion
#region Private
	protected GameObject instantiatedObject;
#endregion

	public void InstantiateObject()
	{
		instantiatedObject = Instantiate(objectToInstantiate);
	}

	public void DontDestroyObject()
	{
		if(instantiatedObject != null)
			DontDestroyOnLoad(instantiatedObject);
		if(objectToInstantiate.activeInHierarchy)
			DontDestroyOnLoad(objectToInstantiate);
	}
}
