using JetBrains.Annotations;
using System;

using Unity.Mathematics;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.UIElements;
using System.Threading.Tasks;


public class PlayerControl : MonoBehaviour
{
    // set values
    public static PlayerControl instance;
    Player_Obj PO;
    CharacterController Controller;
    [Header("Assigments ------")]
    [Space(20)]
    [SerializeField]
    GameObject Player;
    [Header("Camera Settings")]    
    [SerializeField]
    GameObject Camera;
    [SerializeField]
    GameObject Camera_X;
    [SerializeField]
    GameObject Camera_Y;
    [Space(20)]
    [Header("Placement Settings")]    
    [SerializeField]
    GameObject PlacementOrigin;
    [Space]
    [Header("Player Animator")]    
    [SerializeField]
    Animator animator;
    [SerializeField]
    AnimationCurve crouchSpeedCurve;
    [SerializeField]
    AnimationCurve leanSpeedCurve;
    [Header("Crouch Settings")]
    [SerializeField]
    int crouchLayerIndex = 1; // Set this to the correct index of the crouch layer


    [Header("Lean Settings")]
    [SerializeField]
    int leanLayerIndex = 2; // Set this to the correct index of the lean layer
    [SerializeField]
    float currentLeanValue = 0;
    [Space(20)]
    [Header("Player Status ------")]
    [Space(20)]
    [SerializeField]
    Vector3 direction;
    public Vector3 velocity;
    public Vector3 move;
    [SerializeField]
    Vector3 mouse;
    [SerializeField]
    Vector3 look;
    [SerializeField]
    float lean;
    [SerializeField]
    Move_State move_state;
    [SerializeField]
    float jump_time;
    bool jumping;
    [SerializeField]
    bool _grounded;
    [SerializeField]
    int crouch_step;
    [SerializeField]
    int walk_step;
    [SerializeField]
    float speed;
    [SerializeField]
    bool alt;
    bool locked => GameManager.instance.locked;
    Task currentCrouchTask;
    Task currentLeanTask;
    int leanRequest; // counts lean interpolations, so an older one stops once a newer one starts

    public enum Move_State
    {
        None,
        Walk,
        Sprint,
        Crouch,
        Crawl,
    }
    private void Awake()
    {
        // Set in Awake, so a Player in the same scene finds it in its Start.
        instance = this;
    }
    /// <summary>
    /// A thin box cast straight down from just above the feet: it starts 0.02 up and reaches 0.04,
    /// so it only detects ground within about 2 cm below the player.
    /// </summary>
    bool grounded
    {
        get
        {
            Vector3 boxSize = new Vector3(0.2f, 0.01f, 0.2f); // Adjust as needed
            Vector3 origin = Player.transform.position + Vector3.up * 0.02f;
            Vector3 direction = Vector3.down;
            float maxDistance = 0.04f;

            _grounded = Physics.BoxCast(origin, boxSize / 2, direction, out RaycastHit hit, Quaternion.identity, maxDistance);
            return _grounded;
        }
    }
    bool moving => direction.x != 0 || direction.y != 0;
    private void FixedUpdate()
    {
        if (Player == null) return;
        float delta = Time.deltaTime;
        if (jumping)
            jump_time += delta;
        Gravity();
        MovingHandle();
    }
    private void OnDrawGizmos()
    {
        if (Player == null) return;
        Gizmos.DrawRay(Camera.transform.position, Camera.transform.forward);
    }
    /// <summary>
    /// Speed and direction are sampled only while grounded; in the air the last horizontal move is
    /// kept and only its vertical part follows velocity.z.
    /// </summary>
    void MovingHandle()
    {
        float delta = Time.deltaTime;
        Transform cam = Player.transform;
        if (grounded)
        {
            // Run speed is the default for Move_State.None; every other state overrides it.
            speed = PO.speed_run;
            switch (move_state)
            {
                case Move_State.Walk:
                    speed = PO.speed_walk;
                    break;
                case Move_State.Sprint:
                    speed = PO.speed_sprint;
                    break;
                case Move_State.Crouch:
                    speed = PO.speed_crouch;
                    break;
                case Move_State.Crawl:
                    speed = PO.speed_crawl;
                    break;
            }
            // A jump adds jump speed on top of the ground speed while moving, and replaces it when
            // standing still.
            if (moving && jumping)
                speed += PO.speed_jump;
            else if (jumping)
                speed = PO.speed_jump;
            velocity.x = direction.x;
            velocity.y = direction.y;
            move = (cam.right * velocity.x) * speed + (cam.forward * velocity.y) * speed;
        }
        // velocity.z holds vertical speed, while velocity.x and velocity.y hold the horizontal
        // input.
        move.y = velocity.z;
        Controller.Move(move * delta);
    }
    public void OnMove(InputAction.CallbackContext context)
    {
        if (!context.performed && !context.canceled) return;
        // A release always passes, so a key let go while the game is locked stops the player.
        if (locked && !context.canceled) return;
        Vector2 vec = context.ReadValue<Vector2>();
        direction.x = vec.x;
        direction.y = vec.y;
    }

    public void OnWalk(InputAction.CallbackContext context)
    {
        // A release passes in the air and while locked, so the state never outlasts the key.
        if (!grounded && !context.canceled) return;
        if (locked && !context.canceled) return;
        if (context.performed)
            move_state = Move_State.Walk;
        else if (context.canceled && move_state == Move_State.Walk)
            move_state = Move_State.None;
    }
    public void OnCrouch(InputAction.CallbackContext context)
    {
        if ((!grounded || locked) && !context.canceled || PO == null) return;

        if (context.performed)
        {
            move_state = Move_State.Crouch;
            if (crouch_step == 0) crouch_step = 5;
            // Weight is the crouch step as a fraction of PO.crouch_steps; for example, step 5 of
            // 10 gives a layer weight of 0.5.
            float targetWeight = (float)crouch_step / PO.crouch_steps;

            // Start interpolating the crouch animator layer weight
            currentCrouchTask = UpdateCrouchLayerWeightAsync(targetWeight);
        }
        else if (context.canceled && move_state == Move_State.Crouch)
        {
            move_state = Move_State.None;
            crouch_step = 0;
            float targetWeight = (float)crouch_step / PO.crouch_steps;

            // Start interpolating the crouch animator layer weight
            currentCrouchTask = UpdateCrouchLayerWeightAsync(targetWeight);
        }
    }


    public async void OnCrouchAdjust(InputAction.CallbackContext context)
    {
        // The wheel sets the crouch depth only while crouching.
        if (locked || PO == null || move_state != Move_State.Crouch) return;

        // Get scroll wheel input
        Vector2 scrollInput = context.ReadValue<Vector2>();
        float scrollDelta = scrollInput.y; // Vertical scroll delta

        // Handle scroll wheel input
        if (Mathf.Abs(scrollDelta) > 0.01f)
        {
            // The step change happens after one yield, so the step is read only after this frame's
            // other input handlers have run.
            await Task.Yield(); // Allow async execution else crouch_step wont change fast enough for following lines

            if (scrollDelta > 0) // Scroll forward
            {
                crouch_step++;
            }
            else if (scrollDelta < 0) // Scroll backward
            {
                crouch_step--;
            }

            // Clamp crouch_value to valid range
            crouch_step = Mathf.Clamp(crouch_step, 0, PO.crouch_steps);
        }

        // Calculate targetWeight from crouch_step
        float targetWeight = (float)crouch_step / PO.crouch_steps;

        // Start interpolating the crouch animator layer weight
        currentCrouchTask = UpdateCrouchLayerWeightAsync(targetWeight);
    }


    void UpdateCrouchLayerWeight()
    {
        if (animator == null || PO == null) return;

        float targetWeight = (float)crouch_step / PO.crouch_steps;
        animator.SetLayerWeight(crouchLayerIndex, targetWeight);
    }
    /// <summary>
    /// A new call does not stop an earlier one, so two interpolations can write the layer weight in
    /// the same frame until the older one ends.
    /// </summary>
    async Task UpdateCrouchLayerWeightAsync(float targetWeight)
    {
        if (animator == null || crouchSpeedCurve == null || PO == null) return;

        float startWeight = animator.GetLayerWeight(crouchLayerIndex); // Start interpolating from the current weight
        // The duration is the time of the curve's last key, so the curve needs at least one key.
        float duration = crouchSpeedCurve.keys[crouchSpeedCurve.length - 1].time; // Duration of the curve in seconds
        float time = 0f;

        while (time < duration)
        {
            time += Time.deltaTime;
            float curveFactor = crouchSpeedCurve.Evaluate(time); // Get the curve value at the current time
            float progress = Mathf.Clamp01(time / duration); // Normalize time to ensure it's between 0 and 1
            // The curve value is used directly as the blend factor, so a curve ending at 1 lands
            // exactly on the target.
            float interpolatedWeight = Mathf.Lerp(startWeight, targetWeight, curveFactor); // Interpolate weight
            animator.SetLayerWeight(crouchLayerIndex, interpolatedWeight);
            await Task.Yield();
        }

        animator.SetLayerWeight(crouchLayerIndex, targetWeight); // Ensure the final weight is set
    }
    public void OnCrawl(InputAction.CallbackContext context)
    {
        if (!grounded && !context.canceled) return;
        if (locked && !context.canceled) return;
        if (context.performed)
            move_state = Move_State.Crawl;
        else if (context.canceled && move_state == Move_State.Crawl)
            move_state = Move_State.None;
    }
    public void OnSprint(InputAction.CallbackContext context)
    {
        // Sprint starts only from Move_State.None, so walking, crouching or crawling first blocks
        // it; a release always ends a sprint.
        if (context.performed && (!grounded || move_state != Move_State.None || locked)) return;
        if (context.performed)
        {
            crouch_step = 1;
            walk_step = 1;
            move_state = Move_State.Sprint;
        }
        else if (context.canceled && move_state == Move_State.Sprint)
        {
            move_state = Move_State.None;
        }
    }
    public void OnLean(InputAction.CallbackContext context)
    {
        if (locked || PO == null) return;
        if (context.performed || context.canceled)
        {
            float targetLean = context.ReadValue<float>();

            // Start interpolating the lean animator value
            currentLeanTask = UpdateLeanLayerAsync(targetLean);
        }
    }
    async Task UpdateLeanLayerAsync(float targetLean)
    {
        if (animator == null || leanSpeedCurve == null) return;
        int request = ++leanRequest;

        // Starts from the last value written, so a lean reversed partway through blends from its
        // current position.
        float startLean = currentLeanValue; // Start interpolating from the current lean value
        float duration = leanSpeedCurve.keys[leanSpeedCurve.length - 1].time; // Duration of the curve in seconds
        float time = 0f;

        while (time < duration && request == leanRequest)
        {
            time += Time.deltaTime;
            float curveFactor = leanSpeedCurve.Evaluate(time); // Get the curve value at the current time
            float interpolatedLean = Mathf.Lerp(startLean, targetLean, curveFactor); // Interpolate lean
            animator.SetFloat("Lean", interpolatedLean);
            currentLeanValue = interpolatedLean; // Update current lean value

            await Task.Yield();
        }
        if (request != leanRequest) return; // a newer lean took over

        animator.SetFloat("Lean", targetLean);
        currentLeanValue = targetLean;
    }
    public void OnLook(InputAction.CallbackContext context)
    {
        if (locked) return;

        Vector2 vec = context.ReadValue<Vector2>();
        mouse.y = vec.x;
        mouse.x = vec.y;

        // The mouse axes are swapped: horizontal mouse movement yaws Camera_Y, and vertical
        // movement pitches Camera_X, clamped to ±90 degrees.
        look.x -= mouse.x;
        look.x = Mathf.Clamp(look.x, -90, 90);
        look.y += mouse.y;
        Camera_X.transform.localRotation = Quaternion.Euler(look.x, 0, 0);
        Camera_Y.transform.localRotation = Quaternion.Euler(0, look.y, 0);
    }
    public void OnJump(InputAction.CallbackContext context)
    {
        if (!context.performed) return;
        if (!grounded || locked) return;
        // Upward speed comes from PO.jump_height; Gravity then reduces it using jump_time.
        velocity.z = PO.jump_height;
        crouch_step = 1;
        walk_step = 1;
        jumping = true;
    }

    public void OnAlt(InputAction.CallbackContext context)
    {
        if (UIManager.Instance.InUse()) return;
        if (context.performed)
        {
            MouseUtility.EnsureMouseVisible();
            alt = true;
        }
        else if (context.canceled)
        {
            MouseUtility.EnsureMouseHidden();
            alt = false;
        }
    }
    /// <summary>
    /// The vertical speed never falls below the value of gravity; while grounded and not jumping it
    /// is held at that value, so the controller keeps pressing down onto the floor.
    /// </summary>
    void Gravity()
    {
        float grav = GameManager.instance.gravity;
        float delta = Time.deltaTime;
        if (jumping)
        {
            velocity.z += grav * PO.Jump_Gravity(jump_time) * delta;
        }
        if (grounded && !jumping)
        {
            velocity.z = grav;
        }
        else
            if (!grounded)
            velocity.z += grav * delta;

        // A jump ends on the first physics step that finds ground once the player no longer rises,
        // so the step the jump began does not end it while the box cast still hits.
        if (jumping && grounded && velocity.z <= 0)
        {
            jumping = false;
            jump_time = 0;
        }
        if (velocity.z < grav) velocity.z = grav;

    }
    private void OnDrawGizmosSelected()
    {
        if (Player == null) return;

        Vector3 boxSize = new Vector3(0.2f, 0.01f, 0.2f); // Adjust as needed
        Vector3 origin = Player.transform.position + Vector3.up * 0.02f;
        Vector3 direction = Vector3.down;
        float maxDistance = 0.04f;

        // Draw the BoxCast visualization in the Scene view
        Gizmos.color = Color.cyan;
        Gizmos.matrix = Matrix4x4.TRS(origin, Quaternion.identity, Vector3.one);
        Gizmos.DrawWireCube(Vector3.down * maxDistance / 2, boxSize);
    }

    // This is mainly to avoid singleton set order problems.
    internal void SetPlayer(GameObject player, Player_Obj po, GameObject viewPoint, CharacterController controller)
    {
        Player = player;
        PO = po;
        Controller = controller;
    }

    internal void SetCamera(GameObject camera, GameObject cameraX, GameObject cameraY)
    {
        Camera = camera;
        Camera_X = cameraX;
        Camera_Y = cameraY;
    }

    internal void SetPlacement(GameObject placement)
    {
        PlacementOrigin = placement;
    }

    internal void SetAnimator(Animator animator)
    {
        this.animator = animator;
    }

}
