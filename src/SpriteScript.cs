using UnityEngine;

/// <summary>
/// Has no logic; its Start and Update are empty.
/// </summary>
public class SpriteScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
