using System.Text.RegularExpressions;
using UnityEngine;

public class SetPlayersName : MonoBehaviour
{
    void Start()
    {
        if (!SteamManager.Initialized) { return; }
        string playerName = Steamworks.SteamFriends.GetPersonaName();

        //For checking if text contains non-english characters
        string japaneseRanges = @"[\u3000-\u303F]|[\u3040-\u309F]|[\u30A0-\u30FF]|[\uFF00-\uFFEF]|[\u4E00-\u9FAF]|[\u2605-\u2606]|[\u2190-\u2195]|\u203B";
        bool containsaJapanese = Regex.IsMatch(playerName, japaneseRanges, RegexOptions.IgnoreCase);
        var tmp = GetComponent<TMPro.TextMeshProUGUI>();
        
        //Load font file and replace listed font if there is any of the lised language is present.
        if (containsaJapanese)
        {
            tmp.font = Resources.Load("JapaneseFont") as TMPro.TMP_FontAsset;
            tmp.UpdateFontAsset();
        }
        
        tmp.SetText(playerName);
    }
}
