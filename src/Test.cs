using UnityEngine;

/// <summary>
/// Empty behaviour that does nothing each frame when attached.
/// </summary>
public class Test : MonoBehaviour {

	// Update is called once per frame
	void Update () {
	
	}
}
