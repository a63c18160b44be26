/*
 * Holds a player's model plus movement, jump and pose tuning as an asset created from the asset
 * menu. The Range attributes clamp values only in the inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName ="New Player",menuName ="ScriptObj/Player/Player")]
public class Player_Obj :ScriptableObject
{
    public GameObject Model;

    #region Movement
    [SerializeField] AnimationCurve jump_gravity;
    /// <summary>
    /// Returns the jump gravity curve's value at the given time; the curve's shape and time units
    /// are set in the asset.
    /// </summary>
    public float Jump_Gravity(float time) { return jump_gravity.Evaluate(time); }

    [Space(20)]
    [Header("  |||  Movement Attribute   |||   ")]
    [Space(20)]


    [Range(1, 3)]
    public float speed_walk = 2;
    [Range(1, 10)]
    public int walk_steps = 5;
    [Range(1, 8)]
    public float speed_run = 4;
    [Range(1, 8)]
    public float speed_sprint = 6;
    [Range(0, 2)]
    public float speed_crouch = 1;
    [Range(0, 2)]
    public float speed_crawl = 0.5f;
    [Range(0, 2)]
    public float position_change_time = 1;
    [Range(0, 2)]
    public float position_lean_time = 0.5f;
    [Range(0, 2)]
    public float position_min_dif = 0.1f;

    [Space(20)]
    [Header("  |||  Jump Attribute   |||   ")]
    [Space(20)]

    [Range(0, 3)]
    public float jump_height = 1;
    [Range(0, 4)]
    public float speed_jump = 2;

    [Space(20)]
    [Header("  |||  Pose Attribute   |||   ")]
    [Space(20)]


    public float crouch_depth = 0.6f;
    [Range(1, 10)]
    public int crouch_steps = 5;
    #endregion
}
