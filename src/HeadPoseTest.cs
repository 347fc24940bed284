/*
 * Starts the eye tracker singleton when none exists yet, then fades the scene in over half a
 * second.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class HeadPoseTest : MonoBehaviour
{
    void Start()
    {
        if(!Singleton<ZingTobiiEyeTracker>.InstanceCreated()){			
			Singleton<ZingTobiiEyeTracker>.Instance.Startup();
		}

        Singleton<FadeManager>.Instance.FadeIn(0.5f);
    }

    void Update()
    {
        
    }
}
