using UnityEngine;

/// <summary>
/// Kept alive across scene loads; a later copy loaded with a scene destroys itself, so the first
/// instance stays.
/// </summary>
class PlayerActiveArea : MonoBehaviour
{
    private static PlayerActiveArea instance;

    private void Awake()
    {
        if (instance != null)
        {
            Destroy(transform.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(transform.gameObject);
    }
}
