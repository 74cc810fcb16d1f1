/*
 * Drives a single fish each frame. It picks a screen point, converts it to a world target on its
 * own fixed depth plane, turns toward it and swims along its rotated +X axis at a random speed. A
 * new random target is chosen while the fish is still waiting for its first accepted target, and
 * again when it comes near its target or the target leaves the screen. Mouse clicks and touches
 * can replace the target, limited by an input timer. SetZ should be called before the fish moves,
 * since startZ pins both its position and every target to that depth.
 */
using UnityEngine;

public class FishAI3D : MonoBehaviour
{
    private enum Direction
    {
        Left, Right
    }
    private enum FishState
    {
        Waiting,
        Moving,
        Sleeping
    }

    public int FishID;

    public Vector3 eulaRotation = Vector3.zero;

    /// <summary>
    /// The speed is drawn uniformly between minSpeed and maxSpeed, then scaled per call; with 2 and
    /// 5 and a roll of 0.5 it is 3.5, and a click doubles that to 7.
    /// </summary>
    public float maxSpeed = 5;
    public float minSpeed = 2;
    public float rotateSpeed = 2;
    public float minMoveDistance = 2;
    public float minTimeForInput = 2;
    /// <summary>
    /// This scales each touch's chance; with 2 touches and 0.6, each touch is accepted with
    /// probability 0.5 * 0.6 = 0.3.
    /// </summary>
    public float chanceToMoveFactor = 0.6f;
    public bool allowRotate = true;

    private Vector3 worldMoveTarget = Vector3.zero;
    private Vector3 screenMoveTarget = Vector3.zero;
    private float moveSpeed;

    private Quaternion directionTarget = Quaternion.identity;
    private float minInputTimer = 0;

    /// <summary>
    /// The fish stays Waiting, proposing random targets every frame, until one passes both the
    /// chance roll and the minimum distance; no shown code sets it back.
    /// </summary>
    private FishState state = FishState.Waiting;
    private Direction currentDirection = Direction.Right;

    private float startZ = 20;

    private void Start()
    {
    }

    public void SetZ(float z)
    {
        startZ = z;
    }

    void Update()
    {
        if (state == FishState.Waiting)
        {
            SetRandomMoveTarget();
        }

        UpdateTransform();

        // The timer is reset only when an input is handled, so clicks or touches within
        // minTimeForInput seconds of that are ignored.
        minInputTimer += Time.deltaTime;

        if (Input.GetButtonDown("Fire1"))
        {
            if (minInputTimer > minTimeForInput)
            {
                minInputTimer = 0;
                // A click doubles the speed, but it is taken only about half the time.
                SetMoveTarget(Input.mousePosition, 2, .5f);
            }

        }
        else
        {
            // Touches are read only on frames without a mouse press. One timer reset covers all
            // touches, and each accepted touch overwrites the target, so the last accepted one
            // wins.
            if (Input.touchCount > 0 && minInputTimer > minTimeForInput)
            {
                minInputTimer = 0;
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch t = Input.GetTouch(i);
                    SetMoveTarget(t.position, 2, (1f / Input.touchCount)*chanceToMoveFactor);
                }
            }
        }
    }

    /// <summary>
    /// This holds the smoothed orientation apart from transform.rotation, so the yaw-only
    /// flattening below does not feed into the next RotateTowards step, and movement uses this
    /// unflattened value.
    /// </summary>
    private Quaternion rotation = Quaternion.identity;

    private void UpdateTransform()
    {

        UpdateDirectionToTarget();

        //Rotation
        if (transform.rotation.GetHashCode() != directionTarget.GetHashCode())
        {
            // RotateTowards takes degrees, so rotateSpeed is in degrees per second.
            rotation = Quaternion.RotateTowards(rotation, directionTarget, rotateSpeed * Time.deltaTime);

            transform.rotation = rotation;

            if (allowRotate == false)
            {

                transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
            }
        }

        // The model swims along its local +X axis.
        Vector3 forward = rotation * Vector3.right;

        Vector3 nextMove = transform.position + forward * moveSpeed * Time.deltaTime;
        // Z is forced back to startZ every frame, so only x and y ever change.
        transform.position = new Vector3(nextMove.x, nextMove.y, startZ);

        Rect r = new Rect(0, 0, Screen.width, Screen.height);

        // The fish retargets within 0.5 units of its target, or when the stored screen point no
        // longer lies inside the current screen size.
        if (Vector3.Distance(transform.position, worldMoveTarget) < 0.5f || r.Contains(new Vector2(screenMoveTarget.x, screenMoveTarget.y)) == false)
        {
            SetRandomMoveTarget();
        }

    }

    private void SetRandomMoveTarget()
    {
        float randX = Random.value * Screen.width;
        float randY = Random.value * Screen.height;


        SetMoveTarget(new Vector3(randX, randY, 0), 1, 0.5f);
    }

    private void SetMoveTarget(Vector3 screenTarget, float speedMultiplier = 1, float chanceOfMove = 0.5f)
    {
        // Random.value lies in [0, 1], so a chance of 0.5 passes about half the time and a chance
        // of 1 always passes.
        bool shouldMoveHere = Random.value <= chanceOfMove;

        if (shouldMoveHere == false)
        {

            return;
        }

        screenMoveTarget = screenTarget;
        // The screen point's z is used as the distance from the camera; the world z is then
        // replaced by startZ.
        worldMoveTarget = Camera.main.ScreenToWorldPoint(screenTarget);
        worldMoveTarget.z = startZ;

        // A target this close leaves speed and state as they were, although the stored targets
        // above have already changed.
        if (Vector3.Distance(transform.position, worldMoveTarget) < minMoveDistance)
        {
            return;
        }

        moveSpeed = Random.value * (maxSpeed - minSpeed) + minSpeed;
        moveSpeed *= speedMultiplier;

        state = FishState.Moving;
        UpdateDirectionToTarget();
    }

    private void UpdateDirectionToTarget()
    {
        Vector3 direction = worldMoveTarget - transform.position;

        // The side the fish faces follows the sign of x, and the model is mirrored for Left below.
        currentDirection = direction.x < 0 ? Direction.Left : Direction.Right;

        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // The angle is folded out of Atan2's full circle into [-90, 90) so it only tilts the body.
        // For direction (-1, 1), 135 becomes -45, Left negates it to 45, and the 180° turn about Y
        // then points +X up-left.
        if (angle <= -90)
        {
            angle += 180;
        }
        else if (angle >= 90)
        {
            angle -= 180;
        }

        directionTarget = Quaternion.AngleAxis(currentDirection == Direction.Left ? -angle : angle, Vector3.forward);

        directionTarget = currentDirection == Direction.Left ? Quaternion.AngleAxis(180, Vector3.up) * directionTarget : directionTarget;

        // This offset is applied last, in the target's local frame; since movement uses the same
        // rotation, it also tilts the swim direction.
        directionTarget *= Quaternion.Euler(eulaRotation);
    }

    /// <summary>
    /// Equality and the hash both depend only on FishID.
    /// </summary>
    public override bool Equals(object o)
    {
        FishAI3D a = (FishAI3D)o;

        return (FishID == a.FishID);

    }

    public override int GetHashCode()
    {
        return FishID.GetHashCode();
    }
}
