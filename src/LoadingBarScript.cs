/*
 * Runs a loading screen. Start frees the cursor, resets the time scale and may apply the stored
 * resolution, then starts loading at once or waits for a key to dismiss a splash screen. LoadStuff
 * starts two coroutines bound to this object: one adds 0 to 3 dots after the translated loading
 * text, the other loads the next scene asynchronously while filling the progress image. A
 * QUIT_TO_MENU flag is cleared when read and sends the load to the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class LoadingBarScript : MonoBehaviour
{
    public TextMeshProUGUI loadingText;
    public TextMeshProUGUI loadingText2;
    public UnityEngine.UI.Image loadingImage;

    private string initialText;

    public bool setResolution;

    public bool isOpeningScene;
    public GameObject splashScreen;
    public GameObject splashScreenStuff;
    public GameObject openingSceneStuff;

    // Update is called once per frame
    private void Update()
    {
        // Runs only while the splash exists; destroying it means a later key press cannot call
        // LoadStuff again.
        if (!splashScreen || !Input.anyKeyDown) return;
        Destroy(splashScreen);
        LoadStuff();
        if (splashScreenStuff) Destroy(splashScreenStuff);
    }

    private void Start()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        Time.timeScale = 1f;

        if (PlayerPrefs.GetInt("QUIT_TO_MENU", 0) == 1)
        {
            PlayerPrefs.SetInt("QUIT_TO_MENU", 0);
            isOpeningScene = true;
        }


        if (!splashScreen)
        {
            LoadStuff();
            return;
        }

        if (setResolution)
        {
            // Defaults to the last listed resolution and lowers a stored index that lies beyond
            // the current list.
            var index = PlayerPrefs.GetInt("Resolution_Index", Screen.resolutions.Length - 1);
            index = Mathf.Min(index, Screen.resolutions.Length - 1);
            var fullScreenCurrently = PlayerPrefs.GetInt("FULL_SCREEN", 1) == 1;

            Screen.SetResolution(Screen.resolutions[index].width, Screen.resolutions[index].height,
                fullScreenCurrently);
        }
    }

    private void LoadStuff()
    {
        if (openingSceneStuff != null)
        {
            openingSceneStuff.SetActive(true);
        }

        // Takes the translated base text before the dot animation starts rewriting it.
        initialText = loadingText.GetComponent<LanguageTranslator>().GetTranslation();
        Timing.RunCoroutine(ChangeLoadingText().CancelWith(gameObject));
        Timing.RunCoroutine(LoadLevel().CancelWith(gameObject));
    }

    private IEnumerator<float> ChangeLoadingText()
    {
        var count = 0;
        while (true)
        {
            var str = new string('.', count);
            loadingText.SetText(initialText + str);
            if (loadingText2 != null)
                loadingText2.SetText(initialText + str);
            // The dot count cycles 0, 1, 2, 3, then back to 0.
            count = (1 + count) % 4;
            yield return Timing.WaitForSeconds(Random.Range(.15f, 1f));
        }
    }

    private IEnumerator<float> LoadLevel()
    {
        AsyncOperation operation;
        if (isOpeningScene)
        {
            yield return Timing.WaitForSeconds(1);
            operation = SceneManager.LoadSceneAsync("MainMenu");
        }
        else
        {
            var sceneIndex = PlayerPrefs.GetInt("SCENE_INDEX", 0);
            // An index of -1 loads RandomSkirmish by name; any other value is used as a build
            // index.
            operation = sceneIndex == -1
                ? SceneManager.LoadSceneAsync("RandomSkirmish")
                : SceneManager.LoadSceneAsync(sceneIndex);
        }

        while (!operation.isDone)
        {
            // Unity's async progress stops at 0.9 until the scene activates, so dividing by 0.9
            // maps it onto 0 to 1, e.g. 0.45 shows as 0.5.
            var progress = Mathf.Clamp01(operation.progress / .9f);
            loadingImage.fillAmount = progress;
            yield return Timing.WaitForOneFrame;
        }
    }
}
