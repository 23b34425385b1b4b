using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ChooseImgScript : MonoBehaviour {

    // Use this for initialization
    void Start () {

	}

	// Update is called once per frame
	void Update () {
		
	}
    /// <summary>
    /// Writes a fixed message to the Unity console.
    /// </summary>
    public void click()
    {
        print("brezky je vemeno ");
    }
}
