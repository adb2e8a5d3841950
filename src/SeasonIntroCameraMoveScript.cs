/*
 * Plays an intro camera tour through a list of 2D waypoints, then loads the level named by
 * toLevel. Each FixedUpdate first checks for a tap or click that skips straight to the level and
 * steps the picture fade. It then runs one phase of a cycle per waypoint: move to the point, zoom
 * in, hold while a trigger picture grows, zoom out, and move on. ZoomIn, StayOnWaypoint and
 * ZoomOut return true while busy, which keeps later phases from running that tick. After the hold
 * on the last waypoint the fade-out counter is set, and the next tick applies the music action and
 * loads the level.
 */
using UnityEngine;

public class SeasonIntroCameraMoveScript : MonoBehaviour
{
    public string toLevel="scene_1_level_01_ms";
    public tk2dSprite seasonIntroPic;

    /// <summary>
    /// Each tick moves the alpha by 1/fadeInOutFrames, so 120 gives about 0.0083 per tick and a
    /// full 0-to-1 fade in 120 ticks. This value also arms the fade-out counter.
    /// </summary>
    public int fadeInOutFrames = 120;
    private int currentFadeInFrames=-1;
    private int currentFadeOutFrames=-1;
    private readonly Color initialStartPathColor = new Color(0.5f, 0f, 0.5f, 1f);
    public MusicType musicType;

    public bool invertedFadeIn;

    /// <summary>
    /// World x,y points; the camera keeps its own z. The per-waypoint arrays below are indexed by
    /// currentWayPoint and may be null or shorter than the path. Missing entries fall back to speed
    /// 0.5, zoom in 30, hold 60 and zoom out 120 ticks.
    /// </summary>
    public Vector2[] initialStartMovePath;
    
    public float[] initialStartMoveSpeed;
    /// <summary>
    /// Advances at the end of each hold. Reaching the path length ends the tour.
    /// </summary>
    private int currentWayPoint;

    public float zoomInCameraSize=1f;
    public float zoomOutCameraSize=1f;

    /// <summary>
    /// Entries need to be positive. With zero or less, ZoomIn never acts, and InitialMoveCamera
    /// re-arms the zoom on every tick while the camera sits on the point.
    /// </summary>
    public int[] zoomInFrames;

    public int[] stayOnWaypointFrames;

    public int[] zoomOutFrames;

    /// <summary>
    /// -1 means never armed and 0 means finished. Only a positive value makes its method act.
    /// </summary>
    private int currentZoomInFrames=-1;
    private int currentZoomOutFrames=-1;
    private int currentStayWayPointFrames=-1;

    /// <summary>
    /// The picture grows 0.02 per tick, 0.12 in total.
    /// </summary>
    private const int SCALE_TRIGGER_IN_FRAMES_UP = 6;

    private MeshRenderer loadingTextMeshRenderer;

    public Transform [] triggerPics;
    private int currentScaleUpFrames;
    private Transform currentTriggerPic;

    private AudioThemeScript audioThemeScript;

    // Use this for initialization
    void Start()
    {
        GameObject loadingText = GameObject.FindGameObjectWithTag("LoadingText");
        if (loadingText != null)
        {
            loadingTextMeshRenderer = loadingText.GetComponent<MeshRenderer>();
        }
        
        GameObject audioTheme = GameObject.FindGameObjectWithTag("AudioTheme");
        if (audioTheme != null)
        {
            audioThemeScript = audioTheme.GetComponent<AudioThemeScript>();    
        }

        // Only the fade-in is armed here; every other counter waits for arrival at a waypoint or
        // for the end of a phase.
        currentFadeInFrames = fadeInOutFrames;
    }

    void FixedUpdate()
    {
        InitialMoveControl();
        FadeInFadeOut();
        if (ZoomIn())
        {
            return;
        }
        // This sits after ZoomIn, so the picture starts growing on the same tick the zoom ends and
        // keeps growing through the hold.
        ScaleTriggerPic();
        if (StayOnWaypoint())
        {
            return;
        }
        if (ZoomOut())
        {
            return;
        }
        InitialMoveCamera();
    }

    private void FadeInFadeOut()
    {
        if (seasonIntroPic != null)
        {
            // The counter only decrements while a picture is assigned.
            if (currentFadeInFrames > 0)
            {
                if (invertedFadeIn && seasonIntroPic.color.a > 0f)
                {
                    seasonIntroPic.color = new Color(seasonIntroPic.color.r, seasonIntroPic.color.g, seasonIntroPic.color.b, seasonIntroPic.color.a - (1f / this.fadeInOutFrames));
                }
                else if (seasonIntroPic.color.a < 1f)
                {
                    seasonIntroPic.color = new Color(seasonIntroPic.color.r, seasonIntroPic.color.g, seasonIntroPic.color.b, seasonIntroPic.color.a + (1f / this.fadeInOutFrames));
                }
                currentFadeInFrames--;
            }
        }
        // Any positive value here loads the level on the same tick, with or without a picture.
        // The fade-out count is never decremented or animated.
        if (currentFadeOutFrames > 0)
        {
            if (loadingTextMeshRenderer != null)
            {
                loadingTextMeshRenderer.enabled = true;
            }
            HandleAudioTheme();
            Application.LoadLevel(toLevel);
        }
    }

    /// <summary>
    /// Shrinks the orthographic size by 0.2/frames per tick, 0.2 in total. With 30 frames that is
    /// about 0.0067 per tick, and the snap on the last tick closes any larger gap to
    /// zoomInCameraSize. It returns false on that last tick so the hold starts at once.
    /// </summary>
    private bool ZoomIn()
    {
        if (currentZoomInFrames > 0)
        {
            int zoomInFrames = 30;
            if (this.zoomInFrames != null && currentWayPoint < this.zoomInFrames.Length)
            {
                zoomInFrames = this.zoomInFrames[currentWayPoint];
            }
            if (Camera.main.orthographicSize > zoomInCameraSize)
            {
                Camera.main.orthographicSize = (float)(Camera.main.orthographicSize - 0.2 / zoomInFrames);
            }
            currentZoomInFrames--;
            LerpCamera();
            if (currentZoomInFrames == 0)
            {
                Camera.main.orthographicSize = zoomInCameraSize;

                // Arms the hold and shows this waypoint's trigger picture, which ScaleTriggerPic
                // then grows.
                currentStayWayPointFrames = 60;
                if (stayOnWaypointFrames != null && currentWayPoint < stayOnWaypointFrames.Length)
                {
                    currentStayWayPointFrames = stayOnWaypointFrames[currentWayPoint];
                }

                if (triggerPics != null && currentWayPoint < triggerPics.Length)
                {
                    currentTriggerPic = triggerPics[currentWayPoint];
                    if (currentTriggerPic != null)
                    {
                        currentTriggerPic.GetComponent<MeshRenderer>().enabled = true;
                        currentScaleUpFrames = SCALE_TRIGGER_IN_FRAMES_UP;
                    }
                }
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true on every counting tick, including the one that ends the hold, so zoom out
    /// starts on the next tick.
    /// </summary>
    private bool StayOnWaypoint()
    {
        if (currentStayWayPointFrames > 0)
        {
            currentStayWayPointFrames--;
            if (currentStayWayPointFrames == 0)
            {
                // The length is read before the index advances, so it belongs to the waypoint just
                // shown.
                currentZoomOutFrames = 120;
                if (zoomOutFrames != null && currentWayPoint < zoomOutFrames.Length)
                {
                    currentZoomOutFrames = zoomOutFrames[currentWayPoint];
                }
                currentWayPoint++;
                // Passing the last waypoint arms the fade-out. FadeInFadeOut, which runs ahead of
                // ZoomOut in each tick, requests the level load on the next tick.
                if (initialStartMovePath == null || initialStartMovePath.Length == 0
                    || currentWayPoint >= initialStartMovePath.Length)
                {
                    currentFadeOutFrames = fadeInOutFrames;
                }
            }
            return true;
        }
        return false;
    }

    private bool ZoomOut()
    {
        if (currentZoomOutFrames > 0)
        {
            int zoomOutFrames = 120;
            // The index already advanced when this zoom was armed, so the previous index picks
            // that waypoint's length. With 120 frames the size grows 0.2/120 per tick.
            if (this.zoomOutFrames != null && currentWayPoint > 0 && currentWayPoint - 1 < this.zoomOutFrames.Length)
            {
                zoomOutFrames = this.zoomOutFrames[currentWayPoint - 1];
            }
            if (Camera.main.orthographicSize < zoomOutCameraSize)
            {
                Camera.main.orthographicSize = (float)(Camera.main.orthographicSize + 0.2 / zoomOutFrames);
            }
            currentZoomOutFrames--;
            // During both zooms the camera also drifts toward the current waypoint, which here is
            // already the next one.
            LerpCamera();
            if (currentZoomOutFrames == 0)
            {
                // After the snap it returns false, so InitialMoveCamera heads for the next point
                // on this same tick.
                Camera.main.orthographicSize = zoomOutCameraSize;
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    private void ScaleTriggerPic()
    {
        if (currentTriggerPic != null && currentScaleUpFrames > 0)
        {
            currentTriggerPic.localScale = new Vector3(currentTriggerPic.localScale.x+0.02f,
                                                       currentTriggerPic.localScale.y + 0.02f,
                                                       currentTriggerPic.localScale.z);
            currentScaleUpFrames--;
            if (currentScaleUpFrames == 0)
            {
                // Ends at 0.8 whatever the growth reached. Setting -1 keeps it idle until ZoomIn
                // arms the next picture.
                currentTriggerPic.localScale = new Vector3(0.8f, 0.8f,
                                                           currentTriggerPic.localScale.z);
                currentScaleUpFrames = -1;
                currentTriggerPic = null;
            }
        }
    }

    void OnDrawGizmos()
    {
        // Editor drawing of the path from the current position through each waypoint. Nothing is
        // drawn unless both the path and the speed array have entries.
        if(initialStartMovePath!=null && initialStartMovePath.Length>0 &&
         initialStartMoveSpeed!=null && initialStartMoveSpeed.Length>0f)
        {
            Gizmos.color = initialStartPathColor;
            Vector2 initialPoint = transform.position;
            foreach (Vector2 currentPoint in initialStartMovePath)
            {
                Gizmos.DrawLine(initialPoint, currentPoint);
                initialPoint = currentPoint;
            }
        }
    }

    /// <summary>
    /// An ended touch on iPhone or Android, or a left mouse press elsewhere, skips the tour. The
    /// camera size and picture jump to their end states and the level loads at once.
    /// </summary>
    private void InitialMoveControl()
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer
           || Application.platform == RuntimePlatform.Android)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                var touch = Input.GetTouch(i);
                var phase = touch.phase;
                if(phase == TouchPhase.Ended)
                {
                    Camera.main.orthographicSize = zoomOutCameraSize;
                    if (loadingTextMeshRenderer != null)
                    {
                        loadingTextMeshRenderer.enabled = true;
                    }
                    SetAlpha();
                    HandleAudioTheme();
                    Application.LoadLevel(toLevel);
                }
            }
        }
        else
        {
            if(Input.GetMouseButtonDown(0))
            {
                Camera.main.orthographicSize = zoomOutCameraSize;
                if (loadingTextMeshRenderer != null)
                {
                    loadingTextMeshRenderer.enabled = true;
                }
                SetAlpha();
                HandleAudioTheme();
                Application.LoadLevel(toLevel);
            }
        }
    }

    /// <summary>
    /// Snaps the picture to the alpha its fade heads for: 0 when inverted, 1 otherwise.
    /// </summary>
    private void SetAlpha()
    {
        if (seasonIntroPic != null)
        {
            if (invertedFadeIn)
            {
                seasonIntroPic.color = new Color(seasonIntroPic.color.r, seasonIntroPic.color.g, seasonIntroPic.color.b, 0);
            }
            else
            {
                seasonIntroPic.color = new Color(seasonIntroPic.color.r, seasonIntroPic.color.g, seasonIntroPic.color.b, 1);
            }

        }
    }

    /// <summary>
    /// Moves a fixed fraction of the remaining distance on each call. In FixedUpdate,
    /// Time.deltaTime is the fixed step, so at 0.02 s it covers 0.2% of the gap per tick.
    /// </summary>
    private void LerpCamera()
    {
        if (currentWayPoint >= 0 && initialStartMovePath != null && initialStartMovePath.Length > 0
                    && currentWayPoint < initialStartMovePath.Length)
        {
            Vector2 initialTargetMoveVector = initialStartMovePath[currentWayPoint];
            var targetMove = new Vector3(initialTargetMoveVector.x, initialTargetMoveVector.y,
                                transform.position.z);
            transform.position = Vector3
                .Lerp(this.transform.position, targetMove, Time.deltaTime * 0.1f);
        }
    }

    private void InitialMoveCamera()
    {
        if (currentWayPoint >= 0 && initialStartMovePath != null && initialStartMovePath.Length > 0
                   && currentWayPoint < initialStartMovePath.Length)
        {
            Vector2 initialTargetMoveVector = initialStartMovePath[currentWayPoint];
            var targetMove = new Vector3(initialTargetMoveVector.x, initialTargetMoveVector.y,
                                transform.position.z);

            var direction = targetMove - transform.position;
            direction.Normalize();

            // At a 0.02 s fixed step the default 0.5 units per second moves 0.01 units per tick.
            float initialStartSpeed = 0.5f;
            if (initialStartMoveSpeed != null && currentWayPoint < initialStartMoveSpeed.Length)
            {
                initialStartSpeed = initialStartMoveSpeed[currentWayPoint];
            }

            transform.Translate(direction * Mathf.Min(Time.deltaTime * initialStartSpeed, Vector3.Distance(transform.position, targetMove)));
            // Arrival within 0.01 units starts zoom in. Speed is in units per second. A step never
            // passes the point, so a fast speed lands on it instead of oscillating around it.
            if(Vector3.Distance(transform.position, targetMove) < 0.01f)
            {
                currentZoomInFrames = 30;
                if (zoomInFrames != null && currentWayPoint < zoomInFrames.Length)
                {
                    currentZoomInFrames = zoomInFrames[currentWayPoint];
                }
            }
        }
        else
        {
            // This branch is reached only with no path or once past its end. The -1 check arms the
            // hold only when the path is empty from the start. The intro then waits
            // stayOnWaypointFrames[0] ticks (60 by default) and loads the level; a finished path
            // has already armed the fade-out.
            if (currentStayWayPointFrames < 0)
            {
                currentStayWayPointFrames = 60;
                if (stayOnWaypointFrames != null && currentWayPoint < stayOnWaypointFrames.Length)
                {
                    currentStayWayPointFrames = stayOnWaypointFrames[currentWayPoint];
                }
            }
        }
    }

    /// <summary>
    /// Runs just before each level load. Stop fades out the menu theme and Main starts the main
    /// theme; these are the enum's only two values.
    /// </summary>
    private void HandleAudioTheme()
    {
        if (audioThemeScript != null)
        {
            if (musicType == MusicType.Stop)
            {
                audioThemeScript.MenuThemeFadeOut();
            }
            else if (musicType == MusicType.Main)
            {
                audioThemeScript.PlayMainTheme();
            }
        }
    }

    /// <summary>
    /// Music action applied when this scene hands over to toLevel.
    /// </summary>
    public enum MusicType
    {
        Stop = 0,
        Main = 1
    }

}
