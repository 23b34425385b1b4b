/*
 * Loads localized strings from an XML resource and serves them by ID for the current language. The
 * lazily created singleton i needs init called first. init allocates the table, fills it through
 * initStrings, then maps a Unity language name to a code, falling back to en. GetText then reads
 * the table for the current code and the given ID. GetApplicationSystemLanguage is a separate
 * static helper that asks the Android default locale for its English display name and parses it as
 * a SystemLanguage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class LString
{
    public static string YES = "YES";
    public static string NO = "NO";
    public static string OK = "OK";
    public static string ON = "ON";
    public static string OFF = "OFF";
    public static string MAIN_MENU = "MAIN_MENU";
    public static string INSTRUCTIONS = "INSTRUCTIONS";
    public static string ABOUT = "ABOUT";
    public static string QUIT = "QUIT";
    public static string REALLY_QUIT = "REALLY_QUIT";
    public static string MUSIC = "MUSIC";
    public static string RESTART_GAME = "RESTART_GAME";
    public static string TO_MENU = "TO_MENU";
    public static string RESUME = "RESUME";
    public static string RESTART_Q = "RESTART_Q";
    public static string PARENT = "PARENT";
    public static string INS_TXT = "INS_TXT";
    public static string SETTINGS = "SETTINGS";
}

public class LocalizationManager
{
    public static LocalizationManager instance;
    private Dictionary<string, Dictionary<string, string>> localizedContent;

    /// <summary>
    /// initStrings reads each code here by reflection as a field name on the XML node type, so
    /// every entry needs a matching field.
    /// </summary>
    private string[] languages = { "en", "de", "fr", "es", "pt", "it" };
    private Dictionary<string, string> unityLanguages = new Dictionary<string, string>();
    private string _currentLanguage = "en";
    public LocalizationManager()
    {
        unityLanguages.Add("English", "en");
        unityLanguages.Add("German", "de");
        unityLanguages.Add("French", "fr");
        unityLanguages.Add("Spanish", "es");
        unityLanguages.Add("Portuguese", "pt");
        unityLanguages.Add("Italian", "it");
    }
    /// <summary>
    /// Creating the instance loads no strings; init must run before GetText.
    /// </summary>
    public static LocalizationManager i
    {
        get
        {
            if (instance == null)
            {
                instance = new LocalizationManager();
            }
            return instance;
        }
    }

    public string GetText(string ID)
    {
        try
        {
            return localizedContent[_currentLanguage][ID];
        }
        catch (KeyNotFoundException e)
        {
            Debug.Log(e.Message);
            return string.Empty;
        }
    }

    public void initStrings()
    {
        XmlSerializer ser = new XmlSerializer(typeof(XMLLocalizedStringContainer));
        TextAsset asset = Resources.Load("localized_texts/text") as TextAsset;
        Stream stream = new MemoryStream(asset.bytes, false);
        var cont = ser.Deserialize(stream) as XMLLocalizedStringContainer;

        stream.Close();

        for (int l = 0; l < languages.Length; l++)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            string key = languages[l];
            for (int i = 0; i < cont.xmlLocalizedStringNodes.Count; i++)
            {
                Type myType = cont.xmlLocalizedStringNodes[i].GetType();
                var myFieldInfo = myType.GetField(key);
                var text = (string)myFieldInfo.GetValue(cont.xmlLocalizedStringNodes[i]);
                // A repeated id throws on Add, so ids must be unique in the XML.
                dict.Add(cont.xmlLocalizedStringNodes[i].id, text);
            }
            localizedContent.Add(key, dict);
        }
    }

    /// <summary>
	/// Gets the application system language.
	/// </summary>
	/// <returns>The application system language.</returns>
    public static SystemLanguage GetApplicationSystemLanguage()
    {
        string systemLanguageString = "English";

        try
        {
            AndroidJavaClass cls_Locale = new AndroidJavaClass("java/util/Locale");
            AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault");
            AndroidJavaObject obj_USLocale = cls_Locale.GetStatic<AndroidJavaObject>("US");
            // Passing the US locale makes the display name English; for example, a German device
            // yields German, which matches the SystemLanguage member name.
            systemLanguageString = obj_Locale.Call<string>("getDisplayLanguage", obj_USLocale);
        }
        catch
        {
            // If any Java call fails, Unity's own detected language is returned instead.
            return Application.systemLanguage;
        }

        SystemLanguage systemLanguage;

        try
        {
            systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), systemLanguageString);
        }
        catch
        {
            // A display name with no matching enum member, such as a multi-word one, becomes
            // Unknown.
            systemLanguage = SystemLanguage.Unknown;
        }

        return systemLanguage;
    }

    public void init(string currentLanguage)
    {
        // A fresh table on each call lets init run again without duplicate-key errors in
        // initStrings.
        localizedContent = new Dictionary<string, Dictionary<string, string>>();
        initStrings();
        string languageCode = string.Empty;
        // currentLanguage is a Unity language name such as German, which maps to de; any other
        // name falls back to en.
        if (unityLanguages.TryGetValue(currentLanguage, out languageCode))
        {
            _currentLanguage = languageCode;
        }
        else
        {
            _currentLanguage = "en";
        }
    }

}
