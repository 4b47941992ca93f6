/*
 * Shows a frame-rate counter and sliders for AI count and AI cycle time. Changes are written to
 * PlayerPrefs and spawn AIs at once, but the values saved in backUp are written back on destroy or
 * quit.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TacticalAI;

public class PerformanceTesterScript : MonoBehaviour
{
    public Slider sliderAiCount;
    public TextMeshProUGUI textAiCount;

    public Slider sliderAiCycle;
    public TextMeshProUGUI textAiCycle;

    public TextMeshProUGUI fpsCounter;
    private float frameCount = 0.0f;

    /// <summary>
    /// Frames are counted over a window of 1 / 0.5 = 2 seconds.
    /// </summary>
    private float updateRate = 0.5f;
    private float dt = 0.0f;

    private float fps = 0.0f;

    private float[] backUp;

    void Start()
    {
        // The values saved at start are restored by CheckBackUp unless ApplyCurrentSettings
        // replaces them.
        backUp = new float[]
        {
            PlayerPrefs.GetInt("AI_COUNT_PER_TEAM", 18),
            PlayerPrefs.GetFloat("AI_CYCLE_TIME", 0.4f),
        };
        SetValues();
    }

    private void Update()
    {
        // fps counter
        ++frameCount;
        dt += Time.deltaTime;
        if (dt > 1.0 / updateRate)
        {
            // For example, 120 frames in 2.01 s gives about 59.7 FPS. The 0.01 s past the window
            // is kept in dt for the next window.
            fps = frameCount / dt;

            frameCount = 0.0f;
            dt -= 1.0f / updateRate;
        }
        fpsCounter.SetText("FPS: " + (int)fps);
    }

    void SetValues()
    {
        float aiCycle = PlayerPrefs.GetFloat("AI_CYCLE_TIME", 0.4f);
        // The slider shows the total across both teams, so 18 per team shows as 36.
        float aiCount = PlayerPrefs.GetInt("AI_COUNT_PER_TEAM", 18) * 2;
        sliderAiCycle.value = aiCycle;
        // Rounds the shown slider value to two decimals.
        sliderAiCycle.value = (float)System.Math.Round(aiCycle, 2);
        textAiCycle.SetText("AI cycle: " + aiCycle);
        sliderAiCount.value = aiCount;
        textAiCount.SetText("AI count: " + aiCount);
    }

    void SetIndicators()
    {
        textAiCount.SetText("AI count: " + sliderAiCount.value);
        sliderAiCycle.value = (float)System.Math.Round(sliderAiCycle.value, 2);
        textAiCycle.SetText("AI cycle: " + sliderAiCycle.value);
        SaveCurrentSettings();
    }

    void ToMainMenu()
    {
        PlayerPrefs.SetInt("QUIT_TO_MENU", 1);
        SceneManager.LoadScene("LoadingMenu");
    }

    void ApplyCurrentSettings()
    {
        backUp = new float[]
        {
            sliderAiCount.value / 2.0f,
            sliderAiCycle.value
        };
        // Saving writes PlayerPrefs and also spawns AIs to match the slider.
        SaveCurrentSettings();
    }

    void SaveCurrentSettings()
    {
        // The total count is halved back to a per-team value. For example, 37 is stored as 18
        // because of integer division.
        PlayerPrefs.SetInt("AI_COUNT_PER_TEAM", (int)sliderAiCount.value / 2);
        PlayerPrefs.SetFloat("AI_CYCLE_TIME", sliderAiCycle.value);
        // The difference between the slider total and the number of targets the current controller
        // reports is passed to SpawnAis.
        int enemiesThatNeedSpawning = (int)sliderAiCount.value - ControllerScript.currentController.GetCurrentTargets().Length;
        GameManagerScript.GetGameStateManager().SpawnAis(enemiesThatNeedSpawning);
    }

    void RestoreDefaults()
    {
        PlayerPrefs.SetInt("AI_COUNT_PER_TEAM", 18);
        PlayerPrefs.SetFloat("AI_CYCLE_TIME", 0.4f);
        SetValues();
    }

    void OnApplicationQuit()
    {
        CheckBackUp();
    }

    void OnDestroy()
    {
        CheckBackUp();
    }

    /// <summary>
    /// Writes the saved values back to PlayerPrefs, which undoes any slider change that was not
    /// applied.
    /// </summary>
    void CheckBackUp()
    {
        PlayerPrefs.SetInt("AI_COUNT_PER_TEAM", (int)backUp[0]);
        PlayerPrefs.SetFloat("AI_CYCLE_TIME", backUp[1]);
    }
}
