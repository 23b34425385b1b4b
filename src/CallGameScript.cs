using UnityEngine;
using UnityEngine.SceneManagement;

public class CallGameScript : MonoBehaviour {

    // Use this for initialization
    void Awake()
    {
        // Keeps the screen awake while the player works on the puzzle.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
    void Start () { 

    }

    // Update is called once per frame
    void Update () {

    }
    public  void callGame()
    {
        // Loads the game scene by name; the name must match a scene in the build settings.
        SceneManager.LoadScene("hra"); //GameScene
        
    }
}
