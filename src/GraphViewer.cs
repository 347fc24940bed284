/*
 * Runs the graph results screen. On start it fades in, loads the recorder data and turns tracker
 * updates off. Each frame it hides the back button on WebGL and chooses between two backgrounds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GraphViewer : MonoBehaviour
{
    public Transform[] backgrounds;

    [SerializeField]
    private Transform graphViewerBackButton = null;

    void Start()
    {
        Singleton<FadeManager>.Instance.FadeIn(0.01f);
        PerformanceTracking.Instance.GetPerformanceRecorder().Load(null, null);

        // Turn tracker update off
        Singleton<GameSystem>.Instance.GetCurrentController().SetTrackerUpdate(false);
    }
    
    void Update()
    {
        if (GameSystem.IsWebGL())
        {
            graphViewerBackButton.gameObject.SetActive(false);
        }

        // GameObject.Find searches by name every frame: background 1 is shown while an object
        // named "Overall Graph" exists, and background 0 otherwise.
        if (GameObject.Find("Overall Graph") != null)
        {
            this.backgrounds[0].gameObject.SetActive(false);
            this.backgrounds[1].gameObject.SetActive(true);
        }
        else
        {
            this.backgrounds[0].gameObject.SetActive(true);
            this.backgrounds[1].gameObject.SetActive(false);
        }
    }

    public void QuitGraphViewer()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        SceneManager.LoadScene("EyeTrackingUserHome");
    }
}
