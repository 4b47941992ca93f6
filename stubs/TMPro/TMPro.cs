// Stand-in for TextMesh Pro (a Unity package): texts, font assets and the dropdown.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : Object
    {
    }

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public TMP_FontAsset font;

        public void SetText(string sourceText)
        {
            text = sourceText ?? "";
        }

        public void UpdateFontAsset()
        {
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public List<OptionData> options = new List<OptionData>();
        public TMP_Text captionText;
        /// <summary>
        /// A plain field here: setting it neither refreshes the caption nor raises onValueChanged,
        /// as the value property of TMP_Dropdown does.
        /// </summary>
        public int value;

        public void ClearOptions()
        {
            options.Clear();
        }

        public void AddOptions(List<string> texts)
        {
            foreach (var t in texts) options.Add(new OptionData(t));
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null && value >= 0 && value < options.Count) captionText.SetText(options[value].text);
        }
    }
}
