using UnityEngine;

/// <summary>
/// Moves a race ace along the track, one checkpoint spacing per step, over a few frames.
/// </summary>
public class MoveAce : MonoBehaviour
{
    private const float spacing = 2.5f;
    private const float speed = 10.0f;
    private Vector3 startPosition;
    private Vector3 targetPosition;
    private bool moving = false;
    // Set by a forward move: its arrival checks the checkpoints.
    private bool checkOnArrival = false;

    void Start()
    {
        startPosition = transform.position;
        targetPosition = startPosition;
    }

    public void moveAceForwards()
    {
        // A move asked for while one runs goes on from the current target.
        targetPosition = targetPosition + new Vector3(spacing, 0, 0);
        moving = true;
        checkOnArrival = true;
    }

    public void moveAceBackwards()
    {
        targetPosition = targetPosition - new Vector3(spacing, 0, 0);
        moving = true;
    }

    public void ResetAce()
    {
        transform.position = startPosition;
        targetPosition = startPosition;
        moving = false;
        checkOnArrival = false;
    }

    void Update()
    {
        if (!moving)
        {
            return;
        }
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);
        if (transform.position == targetPosition)
        {
            moving = false;
            if (checkOnArrival)
            {
                checkOnArrival = false;
                FindObjectOfType<HorseRace>().CheckPointCheck();
            }
        }
    }
}
