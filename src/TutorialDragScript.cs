/*
 * Plays a scripted tutorial in FixedUpdate once the inherited isStarted flag is set, reading
 * waypointList, speedList and eventList as parallel arrays at currentWaypoint. MoveDown lowers the
 * hand child onto the object and records where the camera and hand are. Drag moves the object
 * toward its waypoint while the camera is pulled against that travel, and MoveUp raises the hand
 * and puts the camera back. After the last step the sequence restarts at once with fastLoop;
 * otherwise object and hand are hidden, reset, and shown again after TIME_OUT_FRAMES ticks.
 */
using UnityEngine;

public class TutorialDragScript : TutorialBaseScript 
{
    private const int TIME_OUT_FRAMES = 30; // В кадрах, во сколько обновление 0,5 сек

    public Vector3[] waypointList;
    public float[] speedList;
    public TutorialEvent[] eventList;
    public bool fastLoop;
    public Transform dragCamera;

    private Vector3 startDragPosition; // Стартовая точка Драгабельного объекта (относительно камеры) во время драга
    private Vector3 startPoint; // Стартовая точка объекта, чтобы перейти в нее после проигрывания всех анимаций
    private int currentWaypoint;
    private TutorialEvent tutorialState; // Текущее состояние анимации
    private Vector3 cameraSavedPosition; // Сохраненная позиция камеры, куда необходимо вернуться после завершения перемещения драгабельного объекта
    private Transform tutorialHand; // Кисточка
    private Vector3 tutorialHandStartPoint;
    private readonly Vector3 diff = new Vector3(-0.1273596f, 0.1166698f, 0f);
    /// <summary>
    /// Ticks left in the pause; while above zero nothing moves and both renderers stay hidden.
    /// </summary>
    private int currentTimeOutFrames;

    void Start()
    {
        // The hand is a direct child named TutorialHand; its local start is where MoveUp returns
        // it and where a finished pass resets it.
        tutorialHand = transform.Find("TutorialHand");
        if (tutorialHand != null)
        {
            tutorialHandStartPoint = tutorialHand.localPosition;
        }

        if (dragCamera == null)
        {
            dragCamera = Camera.main.transform;
        }
        startPoint = transform.localPosition;
        currentWaypoint = 0;
    }

    void FixedUpdate()
    {
        if (isStarted == false)
        {
            return;
        }

        // When the count reaches zero the renderers come back, but this tick still returns, so
        // movement resumes on the next one.
        if (currentTimeOutFrames > 0)
        {
            currentTimeOutFrames--;
            if (currentTimeOutFrames == 0)
            {
                transform.GetComponent<MeshRenderer>().enabled = true;
                tutorialHand.GetComponent<MeshRenderer>().enabled = true;
            }
            return;
        }

        if (waypointList == null || currentWaypoint >= waypointList.Length)
            return;

        bool getNextWaypoint = false;
        // speedList and eventList must be at least as long as waypointList, since one index reads
        // all three.
        tutorialState = eventList[currentWaypoint];
        var targetPoint = waypointList[currentWaypoint];
        float speed = speedList[currentWaypoint];
        switch (tutorialState)
        {
            case TutorialEvent.MoveDown:
                // The waypoint is ignored here: the hand goes to local x and y of zero, keeping
                // its z, which puts it on the object's origin.
                targetPoint = new Vector3(0f, 0f, tutorialHand.localPosition.z);
                // Lerp covers a fixed share of the remaining gap each tick, e.g. speed 5 with a
                // 0.02 tick moves 10% of it, so the gap only shrinks and the 0.01 snap below ends
                // the step.
                tutorialHand.localPosition = Vector3.Lerp(tutorialHand.localPosition, targetPoint, Time.deltaTime * speed);
                if (Vector3.Distance(tutorialHand.localPosition, targetPoint) < 0.01f)
                {
                    // Baseline for Drag: the camera offset is measured from the hand's world
                    // position at this moment.
                    cameraSavedPosition = dragCamera.position;
                    startDragPosition = tutorialHand.position;
                    tutorialHand.localPosition = targetPoint;
                    getNextWaypoint = true;
                }
                break;
            case TutorialEvent.MoveUp:
                // The waypoint is unused; the hand returns to its start and the camera then jumps
                // back to its saved position.
                tutorialHand.localPosition = Vector3.Lerp(tutorialHand.localPosition, tutorialHandStartPoint, Time.deltaTime * speed);
                if (Vector3.Distance(tutorialHand.localPosition, tutorialHandStartPoint) < 0.01f)
                {
                    dragCamera.position = cameraSavedPosition;
                    tutorialHand.localPosition = tutorialHandStartPoint;
                    getNextWaypoint = true;
                }
                break;
            case TutorialEvent.Drag:
                transform.localPosition = Vector3.Lerp(transform.localPosition, targetPoint, Time.deltaTime * speed);
                var currentPoint = transform.position;
                // The camera is pulled opposite to the object's travel from the drag start, measured
                // from where the camera was then, so dragging right scrolls the view left.
                currentPoint = new Vector3(cameraSavedPosition.x - (currentPoint.x - startDragPosition.x), cameraSavedPosition.y - (currentPoint.y - startDragPosition.y), dragCamera.position.z);
                // The camera eases at a fixed rate of 2 regardless of speed, so it can lag behind
                // the object.
                dragCamera.position = Vector3.Lerp(dragCamera.position, currentPoint, Time.deltaTime * 2f);
                // Only the object's distance ends the step; the camera may still be short of its
                // goal.
                if (Vector3.Distance(transform.localPosition, targetPoint) < 0.01f)
                {
                    transform.localPosition = targetPoint;
                    getNextWaypoint = true;
                }
                break;
            default:
                transform.localPosition = Vector3.Lerp(transform.localPosition, targetPoint, Time.deltaTime * speed);
                if (Vector3.Distance(transform.localPosition, targetPoint) < 0.01f)
                {
                    transform.localPosition = targetPoint;
                    getNextWaypoint = true;
                }
                break;
        }

        if (getNextWaypoint)
        {
            currentWaypoint++;
            if (currentWaypoint >= waypointList.Length)
            {
                if (fastLoop)
                {
                    // With fastLoop nothing is reset, so the object starts the next pass from its
                    // last waypoint.
                    currentWaypoint = 0;
                }
                else
                {
                    currentTimeOutFrames = TIME_OUT_FRAMES;
                    tutorialHand.GetComponent<MeshRenderer>().enabled = false;
                    tutorialHand.localPosition = tutorialHandStartPoint;
                    transform.GetComponent<MeshRenderer>().enabled = false;
                    transform.localPosition = startPoint;
                    currentWaypoint = 0;
                }
            }
        }
    }

    /// <summary>
    /// FixedUpdate then returns early, leaving object, hand and camera where they are and keeping
    /// currentWaypoint.
    /// </summary>
    public override void StopTutorial()
    {
        isStarted = false;
    }

    public enum TutorialEvent 
    { 
        None, 
        MoveUp, // Поднять кисточку вверх
        MoveDown, // Опустить кисточку вниз
        Drag // Перетаскивание игрового объекта в указаную точку
    }
}
