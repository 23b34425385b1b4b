/*
 * Drives a three-option mode selector in the main menu. The chosen mode lives in
 * GameDataManager.instance.iSelectedMode, and each handler writes it and then redraws. Redrawing
 * resets every option's button image and scale. It then shows only the second child of the
 * selected option.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
//UI,Main menu


 public class ButtonsScript : MonoBehaviour {

    public Sprite star1;
    public Sprite star2;
    public Sprite buttonSprite1;
    public Sprite buttonSprite2;
    private Image img1;
    private Image img2;
    private Image img3;

    GameObject[] buttons = new GameObject[3];
    float scale = 0f;
    Vector3 selectedSize = new Vector3(1.1f, 1.1f, 1.1f);
    void Start () {
        // Assumes this object has at least three children, each with at least two children; child
        // 0 of each is its button image and child 1 is hidden or shown as the selection marker.
        img1 = transform.GetChild(0).transform.GetChild(0).GetComponent<Image>();
        img2 = transform.GetChild(1).transform.GetChild(0).GetComponent<Image>();
        img3 = transform.GetChild(2).transform.GetChild(0).GetComponent<Image>();
        buttons[0] = transform.GetChild(0).transform.GetChild(0).gameObject;
        buttons[1] = transform.GetChild(1).transform.GetChild(0).gameObject;
        buttons[2] = transform.GetChild(2).transform.GetChild(0).gameObject;

        // Restores the highlight from the shared mode, so GameDataManager.instance must already
        // exist when this Start runs.
        setButtonSprite(GameDataManager.instance.iSelectedMode);
    }
    /// <summary>
    /// idx indexes this object's children, so only 0, 1 or 2 are valid. For example, idx 1 hides
    /// all three markers and then shows child 1's marker again.
    /// </summary>
    private void setButtonSprite(int idx)
    {
        buttons[0].transform.localScale = Vector3.one;
        buttons[1].transform.localScale = Vector3.one;
        buttons[2].transform.localScale = Vector3.one;
        img1.sprite = buttonSprite2;
        img2.sprite = buttonSprite2;
        img3.sprite = buttonSprite2;
        transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
        transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
        transform.GetChild(2).GetChild(1).gameObject.SetActive(false);
        transform.GetChild(idx).GetChild(1).gameObject.SetActive(true);
    }
    // Update is called once per frame
    void Update () {
    }
    public void mode3x2()
    {
        // Returns before the click sound when mode 0 is already chosen, so tapping the active
        // option does nothing.
        if (GameDataManager.instance.iSelectedMode == 0)
            return;
        SoundManagerScript.instance.playSfxClick();
        GameDataManager.instance.iSelectedMode = 0;
        setButtonSprite(GameDataManager.instance.iSelectedMode);
    }
    public void mode4x3()
    {
        if (GameDataManager.instance.iSelectedMode == 1)
            return;
        SoundManagerScript.instance.playSfxClick();
        GameDataManager.instance.iSelectedMode = 1;
        setButtonSprite(GameDataManager.instance.iSelectedMode);
    }
    public void mode6x3()
    {
        if (GameDataManager.instance.iSelectedMode == 2)
            return;
        SoundManagerScript.instance.playSfxClick();
        GameDataManager.instance.iSelectedMode = 2;
        setButtonSprite(GameDataManager.instance.iSelectedMode);
    }
}
