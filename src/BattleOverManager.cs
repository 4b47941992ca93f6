/*
 * Fills the post-battle screen from PlayerPrefs. It picks a random message and, outside zombie
 * mode (GameMode 1), shows either the win or the lose panel. In zombie mode it shows the
 * difficulty, the kill count and the high score.
 */
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class BattleOverManager : MonoBehaviour
{
    public TextMeshProUGUI randomMessage;
    public string[] texts;
    public GameObject WinStuff, LoseStuff;
    public GameObject zombieScores;
    public TextMeshProUGUI difficulty;
    public TextMeshProUGUI[] zombiesKilled;
    public TextMeshProUGUI[] zombiesHighscores;

    private void Awake()
    {
        bool isZombieMode = PlayerPrefs.GetInt("GameMode") == 1;
        randomMessage.SetText(texts[Random.Range(0, texts.Length)]);
        WinStuff.SetActive(!isZombieMode && PlayerPrefs.GetInt("WON_LAST_BATTLE") == 1);
        LoseStuff.SetActive(!isZombieMode && PlayerPrefs.GetInt("WON_LAST_BATTLE") != 1);
        zombieScores.SetActive(isZombieMode);
        if (isZombieMode)
        {
            difficulty.SetText("Difficulty: " + HelperFunctions.GetZombieDifficulty());
            int highScore = PlayerPrefs.GetInt("ZHighS");
            int newScore = PlayerPrefs.GetInt("ZKillS");
            // A new record is saved, and the high-score labels are left as they are. Otherwise the
            // labels show the stored best. For example, a best of 40 and a new score of 55 stores
            // 55.
            if (newScore > highScore)
            {
                PlayerPrefs.SetInt("ZHighS", newScore);
            }
            else
            {
                foreach (var t in zombiesHighscores)
                {
                    t.SetText("High score: " + highScore);
                }
            }

            foreach (var t in zombiesKilled)
            {
                t.SetText(newScore.ToString());
            }
        }
    }
}
