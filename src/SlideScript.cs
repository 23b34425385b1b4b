using UnityEngine;

public class SlideScript : MonoBehaviour
{
    /// <summary>
    /// Sets only the starting array length; a size saved in the Inspector takes over.
    /// </summary>
    public static int imgCnt = 8;
    public Sprite[] imgs = new Sprite[imgCnt];

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
