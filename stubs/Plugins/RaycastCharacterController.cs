// Small working replacement for the outside RaycastCharacterController asset (a 2D platformer
// character controller), written from what the game's scripts use: an input component gives the
// horizontal speed and jump requests; gravity pulls the character down; it lands on the tops of boxes on
// groundLayers, is stopped by the sides of boxes on wallLayers, jumps from the ground and once more in
// the air when jump.canDoubleJump; Stun(seconds) stops sideways motion; controllerActive = false freezes
// it. It moves transform.position only, with the pivot at the feet.
using UnityEngine;

/// What drives a RaycastCharacterController: PlayerInput and EnemyInput build on this.
public abstract class RaycastCharacterInput : MonoBehaviour
{
    /// Horizontal speed the character wants this frame, in units per second (negative = toward -x).
    public abstract float x { get; }
    /// True on a frame where the character asks for a jump.
    public abstract bool jumpButtonDown { get; }
    /// Called by the controller each time it performs a jump (ground or air).
    public virtual void Jumped() { }
}

[System.Serializable]
public class JumpDetails
{
    public bool canDoubleJump;
    /// Height a jump rises above the point it starts from, in units.
    public float jumpHeight = 3.2f;
}

public class RaycastCharacterController : MonoBehaviour
{
    const float MaxStep = 0.0625f;   // longest frame it simulates, in seconds
    const float Skin = 0.05f;        // gap kept from walls; also how far above the feet rays start

    public RaycastCharacterInput characterInput;   // set in the scene; if null, found on this object at Start
    public JumpDetails jump = new JumpDetails();
    public bool controllerActive = true;
    public int groundLayers;      // layer mask it stands on (platforms and floating platforms)
    public int wallLayers;        // layer mask whose sides stop it (solid platforms)
    public float gravity = 30f;
    public float height = 2f, width = 1f;   // its own box, feet at transform.position

    float verticalSpeed;
    float stunTime;
    bool airJumpUsed;

    public bool IsGrounded { get; private set; }
    /// Vertical speed, in units per second (positive = rising).
    public float VerticalSpeed => verticalSpeed;

    /// Stops sideways motion for the given seconds; Stun(0) ends a stun at once.
    public void Stun(float seconds)
    {
        stunTime = Mathf.Max(0f, seconds);
    }

    void Start()
    {
        if (characterInput == null) characterInput = GetComponent<RaycastCharacterInput>();
    }

    void Update()
    {
        float dt = Mathf.Min(Time.deltaTime, MaxStep);
        if (dt <= 0f) return;
        if (stunTime > 0f) stunTime = Mathf.Max(0f, stunTime - dt);
        if (!controllerActive) return;

        verticalSpeed -= gravity * dt;
        if (characterInput != null && characterInput.jumpButtonDown && (IsGrounded || (jump.canDoubleJump && !airJumpUsed)))
        {
            if (!IsGrounded) airJumpUsed = true;
            IsGrounded = false;
            verticalSpeed = Mathf.Sqrt(2f * gravity * jump.jumpHeight);
            characterInput.Jumped();
        }

        Vector3 pos = transform.position;
        if (stunTime <= 0f && characterInput != null)
            pos.x = MoveSideways(pos, characterInput.x * dt);
        pos.y = MoveVertically(pos, verticalSpeed * dt);
        transform.position = pos;
    }

    /// The x the character reaches moving by dx, stopped at the side of the first wall box in the way.
    float MoveSideways(Vector3 feet, float dx)
    {
        if (dx == 0f) return feet.x;
        float dir = Mathf.Sign(dx), half = width * 0.5f, x = feet.x + dx;
        Vector3 direction = new Vector3(dir, 0f, 0f);
        float[] rayHeights = { Skin, height * 0.5f, height - Skin };
        foreach (float h in rayHeights)
        {
            Vector3 origin = new Vector3(feet.x, feet.y + h, feet.z);
            RaycastHit hit;
            if (!Physics.Raycast(origin, direction, out hit, half + Mathf.Abs(dx) + Skin, wallLayers)) continue;
            Bounds b = hit.collider.bounds;
            if (b.max.y <= feet.y + Skin * 0.5f) continue;                // below the feet: a step down, not a wall
            float side = dir > 0f ? b.min.x : b.max.x;
            if ((side - feet.x) * dir < 0f) continue;                     // the ray started inside this box
            float stop = side - dir * (half + Skin * 0.2f);
            if ((stop - x) * dir < 0f) x = stop;
        }
        return x;
    }

    /// The y the character reaches moving by dy: rising passes through boxes; falling lands on the top
    /// of the first ground box below its feet.
    float MoveVertically(Vector3 feet, float dy)
    {
        if (dy > 0f)
        {
            IsGrounded = false;
            return feet.y + dy;
        }
        float half = width * 0.5f - Skin, top = float.NegativeInfinity;
        float[] rayXs = { -half, 0f, half };
        foreach (float ox in rayXs)
        {
            Vector3 origin = new Vector3(feet.x + ox, feet.y + Skin, feet.z);
            RaycastHit hit;
            if (!Physics.Raycast(origin, Vector3.down, out hit, Skin - dy, groundLayers)) continue;
            float boxTop = hit.collider.bounds.max.y;
            if (boxTop <= origin.y && boxTop > top) top = boxTop;         // skip a box the ray started inside
        }
        if (top == float.NegativeInfinity)
        {
            IsGrounded = false;
            return feet.y + dy;
        }
        IsGrounded = true;
        airJumpUsed = false;
        verticalSpeed = 0f;
        return top;
    }
}
