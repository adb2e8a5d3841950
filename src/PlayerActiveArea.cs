using UnityEngine;

/// <summary>
/// Kept alive across scene loads.
/// </summary>
class PlayerActiveArea : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
    }
}
