/*
 * Menu button whose release over its own collider, after a press that also hit it, turns social
 * postings on or off or opens and closes a dialog by moving it on x. Pressing shrinks the button
 * to 0.9 and shows the ON sprite; releasing runs the action, then restores the OFF sprite and full
 * scale. While the dialog is open, every Dialog-type button ignores input through a static flag.
 */
using UnityEngine;

public class SocialButtonScript : MonoBehaviour
{
    private const string BUTTON_ON = "UI_Menu_Button_FB_ON_01";
    private const string BUTTON_OFF = "UI_Menu_Button_FB_OFF_01";

    public enum ButtonType
    {
        Facebook,
        Dialog,
        DialogCancel
    };

    public ButtonType buttonType;

    public Transform dialog = null;
    /// <summary>
    /// Shared by every button and cleared by each one's Start.
    /// </summary>
    private static bool dialogIsShowing = false;

    private bool wasDown;

    private tk2dSprite sprite;
    private AudioSource clickSound;
    private SocialSystem socialSystem;

    private void Start()
    {
        dialogIsShowing = false;
        sprite = this.GetComponent<tk2dSprite>();
        clickSound = this.GetComponent<AudioSource>();
        GameObject socialManager = GameObject.FindGameObjectWithTag("FacebookManager");

        if (socialManager != null)
        {
            socialSystem = socialManager.GetComponent<SocialBehavior>().socialSystem;
        }
    }

    private void Update()
    {
        // With no social system found, the button does nothing.
        if (socialSystem == null || (dialogIsShowing && this.buttonType == ButtonType.Dialog))
        {
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                // Began presses, Ended releases and Canceled resets without acting; moving or
                // resting touches are ignored.
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        this.SafeHitInfo(touch.position);
                        break;
                    case TouchPhase.Ended:
                        this.ExecuteButtonFunction(touch.position);
                        this.ResetButton();
                        break;
                    case TouchPhase.Canceled:
                        this.ResetButton();
                        break;
                }
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                this.SafeHitInfo(Input.mousePosition);
            }

            if (Input.GetMouseButtonUp(0))
            {
                this.ExecuteButtonFunction(Input.mousePosition);
                this.ResetButton();
            }
        }
    }

    private void ExecuteButtonFunction(Vector3 position)
    {
        // The action runs only if the press also landed on this button.
        if (this.wasDown)
        {
            Ray ray = Camera.main.ScreenPointToRay(position);
            RaycastHit hit;

            // Tests this collider alone, so objects in front of the button do not block it.
            if (this.collider.Raycast(ray, out hit, 100000000f))
            {
                if (this.clickSound != null && !this.clickSound.isPlaying)
                {
                    this.clickSound.Play();
                }

                switch (this.buttonType)
                {
                    // Facebook turns postings on and DialogCancel turns them off; both park the
                    // dialog at x -10 and mark it hidden, while Dialog moves it to x 0 and marks
                    // it shown.
                    case ButtonType.Facebook:
                        socialSystem.EnablePostings(true);

                        if (this.dialog != null)
                        {
                            this.dialog.position = new Vector3(-10, 0, this.dialog.position.z);
                            dialogIsShowing = false;
                        }
                        break;
                    case ButtonType.Dialog:
                        if (this.dialog != null)
                        {
                            this.dialog.position = new Vector3(0, 0, this.dialog.position.z);
                            dialogIsShowing = true;
                        }
                        break;
                    case ButtonType.DialogCancel:
                        socialSystem.EnablePostings(false);

                        if (this.dialog != null)
                        {
                            this.dialog.position = new Vector3(-10, 0, this.dialog.position.z);
                            dialogIsShowing = false;
                        }
                        break;
                }
            }
        }
    }

    private void ResetButton()
    {
        // Runs on every release, so each button returns to OFF whether or not it was pressed.
        this.sprite.spriteId = this.sprite.GetSpriteIdByName(BUTTON_OFF);
        this.transform.localScale = new Vector3(1f, 1f, 1f);
        this.wasDown = false;
    }

    private void SafeHitInfo(Vector3 position)
    {
        Ray ray = Camera.main.ScreenPointToRay(position);
        RaycastHit hit;

        // A hit marks the press, which ExecuteButtonFunction later requires.
        if (this.collider.Raycast(ray, out hit, 100000000f))
        {
            this.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
            this.sprite.spriteId = this.sprite.GetSpriteIdByName(BUTTON_ON);
            this.wasDown = true;
        }
    }
}
