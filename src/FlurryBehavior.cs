/*
 * Keeps one tracker updater alive across scene loads. Awake creates and initializes it, pausing or
 * quitting shuts it down, and resuming initializes it again.
 */
using UnityEngine;

public class FlurryBehavior : MonoBehaviour
{
    public FlurryUpdater updater;

    private void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);

        updater = new CommonTrackerAndroidUpdater();
        updater.Initialize();
    }

    private void OnApplicationQuit()
    {
        updater.Deinitialize();
    }

    private void OnApplicationPause(bool value)
    {
        if (updater != null)
        {
            if (value)
            {
                updater.Deinitialize();
            }
            else
            {
                updater.Initialize();
            }
        }
    }
}
