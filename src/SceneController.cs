/*
 * Handles scene changes with a fade-out and delay, app exit, and ad requests sent through
 * SDKManager. Outside the "Menu" scene, Start hides the free objects and wires the end panel's
 * menu button to BackMenu and the FreeAdd button to FreeAdd. LoadScene uses the saved PlayerPrefs
 * level name when called from the menu. Elsewhere it saves the requested name and then loads
 * either a random scene or the requested one. FreeAdd2 shows the free objects again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController : MonoBehaviour {

    public float transitionDelay = 1f;
    public FadeController fadeController;

    public GameObject[] free = new GameObject[3];


	// Use this for initialization
	void Start () {
        // Every element of free must be assigned, or SetActive throws on the first empty slot.
        if (SceneManager.GetActiveScene().name != "Menu")
        {
            for(int i = 0; i < free.Length; i++)
            {
                free[i].SetActive(false);
            }
            // GameObject.Find and transform.Find need this exact hierarchy of names in the loaded
            // scene, or the chained calls throw.
            GameObject.Find("GameCanvas").transform.Find("EndPanel").transform.Find("Button Menu").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(BackMenu);
            GameObject.Find("GameCanvas").transform.Find("FreeAdd").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(FreeAdd);
        }
    }

    IEnumerator Load(string levelName)
    {
        fadeController.FadeOut();
        // Waits transitionDelay seconds of scaled time so the fade-out is visible before the scene
        // is replaced.
        yield return new WaitForSeconds(transitionDelay);
        SceneManager.LoadScene(levelName);
    }

    IEnumerator Exit()
    {
        fadeController.FadeOut();
        yield return new WaitForSeconds(transitionDelay);
        Debug.Log("Game is exiting");
        // The SDK's symbol decides the exit path, so Application.Quit is used only when it does
        // not match.
        if (SDKManager.GetInstance().symbol == "VIVO")
        {
            SDKManager.GetInstance().Quit_Unity();
        }
        else
            Application.Quit();

    }

    public void LoadScene(string levelName)
    {
        if (SceneManager.GetActiveScene().name == "Menu")
        {
            // The stored level name takes precedence, and levelName is only the fallback when the
            // key has never been set.
            StartCoroutine(Load(PlayerPrefs.GetString("关卡", levelName)));
        }
        else
        {

            PlayerPrefs.SetString("关卡", levelName);
            // Random.Range with ints excludes the maximum, so from build index 6 or higher one of
            // indices 2 to 6 loads at once, with no fade.
            if (SceneManager.GetActiveScene().buildIndex > 5)
            {
                SceneManager.LoadScene(Random.Range(2, 7), LoadSceneMode.Single);
            }
            else
            {
                StartCoroutine(Load(levelName));
            }
        }
        Debug.Log(PlayerPrefs.GetString("关卡", levelName));
    }

    public void ReloadScene()
    {
        SDKManager.GetInstance().AdShowRequest_Unity(3, 1001);
        StartCoroutine(Load(SceneManager.GetActiveScene().name));
    }

    public void ExitApplication()
    {
        StartCoroutine(Exit());
    }


    public void BackMenu()
    {
        SDKManager.GetInstance().AdShowRequest_Unity(3, 1001);
        // Build index 0 loads immediately, without the fade used by Load.
        SceneManager.LoadScene(0);
    }

    public void FreeAdd()
    {
        SDKManager.GetInstance().videoState = "增加";
        SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
    }

    public void FreeAdd2()
    {
        for(int i = 0; i < free.Length; i++)
        {
            free[i].SetActive(true);
        }
    }

}
