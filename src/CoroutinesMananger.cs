/*
 * Lazily provides a single component that other code, including static methods, can use to start
 * and stop coroutines without owning a MonoBehaviour. The instance is found in the scene or,
 * failing that, created on a hidden object that survives scene loads.
 */
using System.Collections;
using UnityEngine;

public class CoroutinesMananger : MonoBehaviour
{
    //========================================
    // Variables

    private static CoroutinesMananger _instance;
    
    //========================================
    // Properties

    public static CoroutinesMananger Instance
    {
        get
        {
            // Unity's implicit bool is false for both null and destroyed objects, so a destroyed
            // instance also triggers a new search.
            if (!_instance)
            {
                _instance = FindObjectOfType<CoroutinesMananger>();
            }

            if (!_instance)
            {
                GameObject managerObject = new GameObject();
                // Hidden and not saved, the object stays out of the hierarchy, and
                // DontDestroyOnLoad keeps its coroutines running across scene changes.
                managerObject.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad( managerObject );

                _instance = managerObject.AddComponent<CoroutinesMananger>();
            }
            return _instance;
        }
    }

    //========================================
    // Methods

	public static Coroutine Start(IEnumerator routine)
	{
		return Instance.StartCoroutine(routine);
	}

	public static void Stop(Coroutine routine)
	{
		Instance.StopCoroutine(routine);
	}
}
