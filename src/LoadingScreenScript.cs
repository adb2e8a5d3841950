/*
 * Keeps one loading screen alive across scene loads, except on single-core Android devices, where
 * it is removed at once. Show moves it to a given x and y and disables the camera tagged
 * GuiCamera_UI, and Reset returns it to where it stood in Awake.
 */
using UnityEngine;

public class LoadingScreenScript : MonoBehaviour
{
    private Vector3 resetPosition;
    private static bool loaded = false;

    private void Awake()
    {
        if (Application.platform == RuntimePlatform.Android && SystemInfo.processorCount <= 1)
        {
            Destroy(gameObject);
        }
        else
        {
            // The static flag makes only the first instance persist across scene loads; later
            // copies drop their tag at once and are destroyed at the frame's end.
            if (!loaded)
            {
                DontDestroyOnLoad(this.transform.gameObject);
                loaded = true;
            }
            else
            {
                this.gameObject.tag = "Untagged";
                Destroy(gameObject);
            }
            // Saved even on a copy being destroyed; Reset returns here, keeping z as well.
            resetPosition = this.transform.position;
        }
    }

    public void SetSeasonIllu(int season)
    {
        Transform illu = this.transform.FindChild("LoadingIllu");

        if (illu != null)
        {
            tk2dSprite sprite = illu.GetComponent<tk2dSprite>();

            if (sprite != null)
            {
                // Season is zero-based: season 0 selects UI_Menu_Season1_Illu_01.
                sprite.spriteId = sprite.GetSpriteIdByName("UI_Menu_Season" + (season + 1) + "_Illu_01");
            }
        }
    }

    public void Show(Vector3 position)
    {
        GameObject guiCamera = GameObject.FindGameObjectWithTag("GuiCamera_UI");
        if (guiCamera != null)
        {
            guiCamera.camera.enabled = false;
        }

        // Its own z is kept so the draw depth stays unchanged.
        this.transform.position = new Vector3(position.x, position.y, this.transform.position.z);
    }

    public void Reset()
    {
        this.transform.position = resetPosition;
    }
}
