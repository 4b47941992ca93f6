/*
 * Replaces a text component's content in Awake with the string for the stored LANGUAGE index, on
 * either a UI TextMeshProUGUI or a world-space TextMeshPro. Index 0 keeps the text as authored; 1
 * maps to japanese, 2 italian, 3 french, 4 spanish, 5 german and 6 chinese. Indexes 1 and 6 also
 * switch to the font loaded from Resources as JapaneseFont. GetTranslation returns the same choice
 * as a string.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LanguageTranslator : MonoBehaviour
{
    public string italian;
    public string french;
    public string german;
    public string spanish;
    public string japanese;
    public string chinese;

    private void Awake()
    {
        var textMeshGui = GetComponent<TextMeshProUGUI>();

        if (textMeshGui)
        {
            TranslateGUI(textMeshGui);
        }
        else
        {
            TranslateNonGUI();
        }
    }

    /// <summary>
    /// For index 0 it returns the UI component's current text, so it needs a TextMeshProUGUI on the
    /// object; an unknown index returns null.
    /// </summary>
    public String GetTranslation()
    {
        var textMeshGui = GetComponent<TextMeshProUGUI>();

        switch (PlayerPrefs.GetInt("LANGUAGE", 0))
        {
            case 0:
                return textMeshGui.text;

            case 1:
                return japanese;

            case 2:
                return italian;

            case 3:
                return french;

            case 4:
                return spanish;

            case 5:
                return german;

            case 6:
                return chinese;

            default:
                return null;
        }
        
    }

    /// <summary>
    /// Used when the object has no UI text component; the index mapping matches TranslateGUI.
    /// </summary>
    private void TranslateNonGUI()
    {
        var tM = GetComponent<TextMeshPro>();
        switch (PlayerPrefs.GetInt("LANGUAGE", 0))
        {
            case 0:
                break;

            case 1:
                tM.SetText(japanese);
                // UpdateFontAsset is called after assigning the new font asset.
                tM.font = (TMP_FontAsset) Resources.Load("JapaneseFont");
                tM.UpdateFontAsset();

                break;

            case 2:
                tM.SetText(italian);
                break;

            case 3:
                tM.SetText(french);

                break;

            case 4:
                tM.SetText(spanish);

                break;

            case 5:
                tM.SetText(german);

                break;

            case 6:
                tM.SetText(chinese);
                tM.font = (TMP_FontAsset) Resources.Load("JapaneseFont");
                tM.UpdateFontAsset();

                break;

            default:
                break;
        }
    }

    private void TranslateGUI(TextMeshProUGUI guiText)
    {
        switch (PlayerPrefs.GetInt("LANGUAGE", 0))
        {
            case 0:
                break;

            case 1:
                guiText.SetText(japanese);
                // The Chinese case below uses this same font asset.
                guiText.font = (TMP_FontAsset) Resources.Load("JapaneseFont");
                guiText.UpdateFontAsset();

                break;

            case 2:
                guiText.SetText(italian);
                break;

            case 3:
                guiText.SetText(french);
                break;

            case 4:
                guiText.SetText(spanish);
                break;

            case 5:
                guiText.SetText(german);
                break;

            case 6:
                guiText.SetText(chinese);
                guiText.font = (TMP_FontAsset) Resources.Load("JapaneseFont");
                guiText.UpdateFontAsset();

                break;

            default:
                break;
        }
    }
}
