/*
 * Fills the menu's TextMeshPro labels with strings from LocalizationManager. Awake starts it with
 * the system language, and ChangeLangueage starts it again with a given language. In both cases
 * every label is rewritten by ReloadUITexts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextManagerMenu : MonoBehaviour
{

    [Header("parental lock")]
    public TextMeshProUGUI headParentalLock;

    [Header("Instructions")]
    public TextMeshProUGUI headInstructions;
    public TextMeshProUGUI instructionText;

    [Header("About")]
    public TextMeshProUGUI headAbout;

    [Header("Options")]
    public TextMeshProUGUI headOptions;
    public TextMeshProUGUI buttonOptions;
    public TextMeshProUGUI buttonAbout;

    [Header("Quit")]
    public TextMeshProUGUI quitText;
    public TextMeshProUGUI buttonYes;
    public TextMeshProUGUI buttonNo;


    void Awake()
    {
        LocalizationManager.i.init(LocalizationManager.GetApplicationSystemLanguage().ToString());
        ReloadUITexts();
    }

    public void ChangeLangueage(string language)
    {
        LocalizationManager.i.init(language);
        ReloadUITexts();
    }

    public void ReloadUITexts()
    {
        headParentalLock.text = GetString(LString.PARENT);
        headInstructions.text = GetString(LString.INSTRUCTIONS);
        headAbout.text = GetString(LString.ABOUT);
        headOptions.text = GetString(LString.SETTINGS);
        // This button label uses the INSTRUCTIONS string.
        buttonOptions.text = GetString(LString.INSTRUCTIONS);
        buttonAbout.text = GetString(LString.ABOUT);
        quitText.text = GetString(LString.REALLY_QUIT);
        // Turns the two-character sequence backslash-n in the stored text into real line breaks.
        instructionText.text = GetString(LString.INS_TXT).Replace("\\n", System.Environment.NewLine);
    }

    /// <summary>
    /// Static, so other code can look up strings by key with no reference to this component.
    /// </summary>
    public static string GetString(string key)
    {
        return LocalizationManager.i.GetText(key);
    }
}
