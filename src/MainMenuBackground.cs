/*
 * Drifts a menu background in a repeating four-leg loop: Left, Down, Right, Up, then Left again.
 * It starts from Left because that is the enum's default value, and it changes direction every 480
 * frames.
 */
using UnityEngine;

class MainMenuBackground : MonoBehaviour 
{
    private enum Direction
    {
        Left,
        Right,
        Up,
        Down
    }

    private const int MOVE_FRAMES_IN_DIR = 480;

    private Direction currentDirection;

    public float moveVelocity = 0.02f;

    private int currentFrames = MOVE_FRAMES_IN_DIR;

    void Update()
    {
        currentFrames--;

        // The frame that switches direction does not move the object, so each leg moves for 479
        // frames.
        if (currentFrames == 0)
        {
            switch (currentDirection)
            {
                case Direction.Right:
                    currentDirection = Direction.Up;
                    break;
                case Direction.Left:
                    currentDirection = Direction.Down;
                    break;
                case Direction.Up:
                    currentDirection = Direction.Left;
                    break;
                case Direction.Down:
                    currentDirection = Direction.Right;
                    break;
            }

            currentFrames = MOVE_FRAMES_IN_DIR;
        }
        else
        {
            switch (currentDirection)
            {
                case Direction.Right:
                    // Lerping toward position plus a vector by t adds that vector times t. Each
                    // frame therefore moves deltaTime*moveVelocity units, about 0.00033 at 60 fps
                    // and 0.02, or roughly 0.16 over a leg.
                    transform.position = Vector3.Lerp(transform.position, transform.position + Vector3.right, Time.deltaTime * moveVelocity);
                    break;
                case Direction.Left:
                    transform.position = Vector3.Lerp(transform.position, transform.position + Vector3.left, Time.deltaTime * moveVelocity);
                    break;
                case Direction.Up:
                    // Up and Down move diagonally by (1, 0.5) and by its negative. The four legs
                    // cancel out only when each leg's total deltaTime is the same.
                    transform.position = Vector3.Lerp(transform.position, transform.position + new Vector3(1f, 0.5f, 0f), Time.deltaTime * moveVelocity);
                    break;
                case Direction.Down:
                    transform.position = Vector3.Lerp(transform.position, transform.position + new Vector3(-1f, -0.5f, 0f), Time.deltaTime * moveVelocity);
                    break;
            }
        }
    }
}
