/*
 * Turns left mouse button input into one-frame tap and directional swipe flags plus a continuous
 * horizontal drag value, which other scripts read through the static instance. The swipe path and
 * the drag path keep separate start points, so a finished swipe ends swipe measurement while the
 * drag value keeps updating until the button is released.
 */
using UnityEngine;

public class Swipe : MonoBehaviour
{
    #region SwipeFields

    private bool tap, swipeLeft, swipeRight, swipeUp, swipeDown;
    private bool isDraging;
    private Vector2 startTouch, swipeDelta;
    /// <summary>
    /// Minimum swipe length in screen pixels, compared with the offset's magnitude.
    /// </summary>
    public float swipeMagnitude = 100;

    #endregion

    #region DragFields

    private bool isLeftRightDraging;
    private Vector2 mousePos;
    private Vector2 startDragTouch;
    private Vector2 dragDelta;
    private float dragLeftRight;

    #endregion

    public static Swipe instance;

    #region SwipeProps
    public float DragLeftRight { get { return dragLeftRight; } }
    public Vector2 DragDelta { get { return dragDelta; } }
    public Vector2 SwipeDelta { get { return swipeDelta; } }
    public bool Tap { get { return tap; } }
    public bool SwipeLeft { get { return swipeLeft; } }
    public bool SwipeRight { get { return swipeRight; } }
    public bool SwipeUP { get { return swipeUp; } }
    public bool SwipeDown { get { return swipeDown; } }
    #endregion

    /// <summary>
    /// The first instance registers itself; a later one removes only this component, not its
    /// GameObject.
    /// </summary>
    private void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        tap = swipeLeft = swipeRight = swipeUp = swipeDown = false;

        if (Input.GetMouseButtonDown(0))
        {
            tap = true;
            isDraging = isLeftRightDraging = true;
            startTouch = startDragTouch = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            isDraging = isLeftRightDraging = false;
            dragLeftRight = 0;
            Reset();
        }

        swipeDelta = Vector2.zero;
        if (isDraging && Input.GetMouseButton(0))
        {
            swipeDelta = (Vector2)Input.mousePosition - startTouch;
        }

        if (isLeftRightDraging)
        {
            if (Input.GetMouseButton(0))
            {
                mousePos = Input.mousePosition;
                dragDelta = mousePos - startDragTouch;
            }

            // Screen.width / 2 is integer division: on a 1080-pixel-wide screen a 270-pixel drag
            // to the right gives 270 / 540 = 0.5, and anything past 540 pixels clamps to 1.
            dragLeftRight = Mathf.Clamp(dragDelta.x / (Screen.width / 2), -1f, 1f);
            Debug.DrawLine(startDragTouch, Input.mousePosition, Color.red);
        }

        // Example: an offset of (-150, 40) has a magnitude of about 155, above the default 100;
        // |x| is larger and x < 0, so SwipeLeft is raised.
        if (swipeDelta.magnitude > swipeMagnitude)
        {
            float x = swipeDelta.x;
            float y = swipeDelta.y;

            if (Mathf.Abs(x) > Mathf.Abs(y))
            {
                if (x < 0)
                {
                    swipeLeft = true;
                }
                else
                {
                    swipeRight = true;
                }
            }
            else
            {
                if (y < 0)
                {
                    swipeDown = true;
                }
                else
                {
                    swipeUp = true;
                }
            }
            // Clearing the start point and isDraging stops swipe measurement until the next press,
            // so one long stroke reports a single swipe.
            Reset();
        }

    }

    private void Reset()
    {
        startTouch = swipeDelta = Vector2.zero;
        isDraging = false;
    }
}
