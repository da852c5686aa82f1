using UnityEngine;

/// <summary>
/// Component whose lifecycle hooks are all empty, so adding it changes nothing.
/// </summary>
public class EnableTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    void OnEnable()
    {
    }
}
