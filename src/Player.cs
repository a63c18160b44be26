using UnityEngine;

/// <summary>
/// Hands its scene references to the PlayerControl singleton when it starts, so PlayerControl can
/// exist before the player object.
/// </summary>
public class Player : MonoBehaviour
{    
    [SerializeField]
    Player_Obj PO;
    [Space(20)]
    [SerializeField]
    GameObject player;
    [Space(20)]
    [SerializeField]
    GameObject Camera;
    [SerializeField]
    GameObject Camera_X;
    [SerializeField]
    GameObject Camera_Y;
    [Space(20)]
    [SerializeField]
    GameObject Placement;
    [SerializeField]
    GameObject ViewPoint;
    [Space(20)]
    [Header("Animators")]
    [SerializeField]
    CharacterController controller;
    [SerializeField]
    Animator animator;
    void Start()
    {
        // PlayerControl sets instance in its Awake, and every Awake of a scene runs before its
        // Starts, so a PlayerControl in the same scene is found here.
        if (PlayerControl.instance == null)
        {
            Debug.LogError("PlayerControl.instance is not initialized yet. Ensure PlayerControl exists and is enabled before Player.");
            return;
        }

        if (player == null || Camera == null || Camera_X == null || Camera_Y == null ||
            Placement == null || ViewPoint == null || controller == null)
        {
            Debug.LogError("Player: One or more GameObject references are missing. Please assign all references in the Inspector.");
            return;
        }

        var playerControl = PlayerControl.instance;
        GameManager.instance.cam = Camera.GetComponent<UnityEngine.Camera>();
        GameManager.instance.cam.fieldOfView = VideoManager.Instance.GetFOV();
        playerControl.SetPlayer(player, PO, ViewPoint, controller);
        playerControl.SetCamera(Camera, Camera_X, Camera_Y);
        playerControl.SetPlacement(Placement);
        playerControl.SetAnimator(animator);
        PlacementManager.Instance.placementOrigin = Placement.transform;
    }
}
