/*
 * At Start, loads the language file for the selected language, which is English unless the
 * serialized field is changed.
 */
using UnityEngine;

[System.Serializable]
public class LanguageController_js : MonoBehaviour
{
    public Language_js currentLanguage;
    public LanguageController_js()
    { this.currentLanguage = Language_js.English; }
    public virtual void Start()
    {

        LanguageManager_js.LoadLanguageFile(currentLanguage);

    }
}
