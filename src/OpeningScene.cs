/*
 * Shows first-run content if the COMIC preference key is missing, or the splash screen if it is
 * present. It also stores a chosen per-team AI count and can deactivate a list of objects.
 */
using UnityEngine;

public class OpeningScene : MonoBehaviour
{
    public GameObject firstTimeStuff;
    public GameObject splashScreen;
    public GameObject[] toReset;

    private void Awake()
    {
        firstTimeStuff.SetActive(!PlayerPrefs.HasKey("COMIC"));
        splashScreen.SetActive(PlayerPrefs.HasKey("COMIC"));
    }

    public void SetBattleSize(int count)
    {
        PlayerPrefs.SetInt("AI_COUNT_PER_TEAM", count);
    }

    public void ResetStuff() {
        foreach (var go in toReset) {
            go.SetActive(false);
        }
    }
}
