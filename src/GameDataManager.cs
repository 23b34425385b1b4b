/*
 * Holds menu state that survives scene loads. The first instance to wake becomes the static
 * instance, turns off multi-touch and is kept across scenes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;



[Serializable]
public class GameDataManager : MonoBehaviour {

    [SerializeField]
    public Sprite levelImage;
    public int iSelectedMode;
    public int iActualPage = 0;
    public static GameDataManager instance;
    public float fPageStep = 0.6f;
    public GameDataManager() { }
    void Start () {

	}

    void Awake()
    {
        if (!instance)
        {
            Input.multiTouchEnabled = false;
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
    }

    void Update () {
    }
}
