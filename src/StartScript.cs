/*
 * Loads the MainMenu scene as soon as this object starts.
 */
using UnityEngine;

public class StartScript : MonoBehaviour {
    void Start () {
        Application.LoadLevel("MainMenu");
    }
}
