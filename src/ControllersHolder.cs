/*
 * Keeps its GameObject alive across scene loads and sets localPosition to (1, 1, 1).
 */
using UnityEngine;

public class ControllersHolder : MonoBehaviour 
{
	
    private void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
        transform.localPosition = Vector3.one;
    }
	
}
