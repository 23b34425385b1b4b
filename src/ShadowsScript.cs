/*
 * Keeps one sprite shadow for each registered object. createShadows must run first to size the
 * arrays and make child objects with SpriteRenderers. setObject then binds each index to an object
 * whose first child carries a SpriteMask. Each frame, Update copies the owner's position shifted
 * by (+0.1, -0.1), its rotation and its combined scale. Every index below the count needs
 * setObject before Update reads it.
 */
using UnityEngine;

public class ShadowsScript : MonoBehaviour
{
    private Transform[] ownersParent;
    private Transform[] owners;
    private GameObject[] shadows;
    private Sprite[] images;
    private int _iShadowsCnt;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < _iShadowsCnt; i++)
        {
            shadows[i].transform.position = new Vector3(owners[i].position.x + 0.1f, owners[i].position.y - 0.1f, owners[i].position.z);
            shadows[i].transform.rotation = owners[i].rotation;
            // Scale is the child's local scale times the parent's. For example, a child of 0.5
            // under a parent of 2 gives 1.
            shadows[i].transform.localScale = new Vector3(owners[i].localScale.x * ownersParent[i].localScale.x, owners[i].localScale.y * ownersParent[i].localScale.y, owners[i].localScale.z * ownersParent[i].localScale.z);
        }
    }

    public void createShadows(int count)
    {
        _iShadowsCnt = count;
        ownersParent = new Transform[count];
        shadows = new GameObject[count];
        images = new Sprite[count];
        owners = new Transform[count];

        for (int i = 0; i < count; i++)
        {
            // Shadows are parented under this object, so the world position set in Update is what
            // places them.
            shadows[i] = new GameObject();
            shadows[i].transform.SetParent(this.transform);
            shadows[i].AddComponent<SpriteRenderer>();
        }
    }

    public void setObject(int idx, GameObject go)
    {
        ownersParent[idx] = go.transform;
        owners[idx] = go.transform.GetChild(0).transform;
        // The shadow draws the same sprite as the owner child's SpriteMask.
        shadows[idx].GetComponent<SpriteRenderer>().sprite = go.transform.GetChild(0).GetComponent<SpriteMask>().sprite;
        shadows[idx].transform.position = new Vector3(owners[idx].position.x + 0.1f, owners[idx].position.y - 0.1f, owners[idx].position.z);
        shadows[idx].transform.rotation = owners[idx].rotation;
        shadows[idx].transform.localScale = new Vector3(owners[idx].localScale.x * go.transform.localScale.x, owners[idx].localScale.y * go.transform.localScale.y, owners[idx].localScale.z * go.transform.localScale.z);
    }
}
