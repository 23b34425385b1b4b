using UnityEngine;

/// <summary>
/// Behaviour with empty Start and Update; it holds no state.
/// </summary>
public class Globals : MonoBehaviour
{
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
