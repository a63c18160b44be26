/*
 * Slides one door pair, and optionally a second, along local X with a frame-by-frame coroutine:
 * the main pair moves toward -X to open and the second pair toward +X. Start records each panel's
 * rest position; Door_Open and Door_Close both go through Door_Slide, which refuses while busy,
 * resets progress and starts Slide. Slide clears busy when it ends, so only one slide runs at a
 * time and the busy flag can be polled from outside.
 */
using System.Collections;
using UnityEngine;

public class Elevator_Door_Handle : MonoBehaviour
{
    /// <summary>
    /// Last direction requested; Switch_Door reads it to choose between opening and closing.
    /// </summary>
    bool open = false;
    /// <summary>
    /// Set for the whole length of a slide; Elevator_Handle polls it to know when both doors have
    /// stopped.
    /// </summary>
    public bool busy = false;
    /// <summary>
    /// Slide distance in local units along X.
    /// </summary>
    public float door_way;
    /// <summary>
    /// Progress of the current slide; it is reset to 0 each time a slide starts.
    /// </summary>
    public float door_value;
    public float door_speed;
    [SerializeField]
    GameObject Door_Main;
    [SerializeField]
    GameObject Door_Sub;
    [SerializeField]
    GameObject Door_Main_2;
    [SerializeField]
    GameObject Door_Sub_2;
    Vector3 Pos_Main_Ori;
    Vector3 Pos_Main_Ori_2;
    Vector3 Pos_Sub_Ori;
    Vector3 Pos_Sub_Ori_2;
    void Start()
    {
        Pos_Main_Ori = Door_Main.transform.localPosition;
        // A first child replaces the serialized Door_Sub. Because that child's localPosition is
        // relative to Door_Main, it travels twice door_way in the parent's space when open, so the
        // panels telescope.
        if (Door_Main.transform.childCount > 0)
        {
            Door_Sub = Door_Main.transform.GetChild(0).gameObject;
            Pos_Sub_Ori = Door_Sub.transform.localPosition;
        }

        // The second pair is optional and mirrors the first in the opposite direction.
        if (Door_Main_2 != null)
        {
            Pos_Main_Ori_2 = Door_Main_2.transform.localPosition;
            if (Door_Main_2.transform.childCount > 0)
            {
                Door_Sub_2 = Door_Main_2.transform.GetChild(0).gameObject;
                Pos_Sub_Ori_2 = Door_Sub_2.transform.localPosition;
            }
        }
    }
    [ContextMenu("Switch Door")]
    private void Switch_Door()
    {
        if (busy) return;

        if (open)
            Door_Close();
        else
            Door_Open();
    }
    [ContextMenu("Open Door")]
    public void Door_Open()
    {
        // Door_Slide records the new state only when the slide starts, so a call while busy
        // changes nothing.
        Door_Slide(true);
    }
    [ContextMenu("Close Door")]
    public void Door_Close()
    {
        Door_Slide(false);
    }
    /// <summary>
    /// The parameter shadows the field, so this.open is needed to store the request.
    /// </summary>
    void Door_Slide(bool open)
    {
        if (busy) return;
        door_value = 0;
        busy = true;
        this.open = open;
        StartCoroutine(Slide(open));
    }
    IEnumerator Slide(bool open)
    {
        do
        {
            float delta = door_speed * Time.deltaTime;
            door_value += delta;
            // Once progress passes door_way, the panels snap to their exact end pose instead of
            // moving by delta. For example, with door_way 1, door_speed 2 and deltaTime 0.2,
            // door_value runs 0.4, 0.8, then 1.2, which snaps.
            if (door_value > door_way)
            {
                if (open)
                {
                    Door_Main.transform.localPosition = Pos_Main_Ori - Vector3.right * door_way;
                    if (Door_Sub != null)
                    {
                        Door_Sub.transform.localPosition = Pos_Sub_Ori - Vector3.right * door_way;
                    }

                    if (Door_Main_2 != null)
                    {
                        Door_Main_2.transform.localPosition = Pos_Main_Ori_2 + Vector3.right * door_way;
                        if (Door_Sub_2 != null)
                        {
                            Door_Sub_2.transform.localPosition = Pos_Sub_Ori_2 + Vector3.right * door_way;
                        }
                    }
                }
                else
                {
                    Door_Main.transform.localPosition = Pos_Main_Ori;
                    if (Door_Sub != null) Door_Sub.transform.localPosition = Pos_Sub_Ori;

                    if (Door_Main_2 != null)
                    {
                        Door_Main_2.transform.localPosition = Pos_Main_Ori_2;
                        if (Door_Sub_2 != null) Door_Sub_2.transform.localPosition = Pos_Sub_Ori_2;
                    }
                }
            }
            else
            {
                // Under the limit, each panel moves by this frame's delta.
                if (open)
                {
                    Door_Main.transform.localPosition -= new Vector3(delta, 0, 0);
                    if (Door_Sub != null) Door_Sub.transform.localPosition -= new Vector3(delta, 0, 0);
                    if (Door_Main_2 != null)
                    {
                        Door_Main_2.transform.localPosition += new Vector3(delta, 0, 0);
                        if (Door_Sub_2 != null) Door_Sub_2.transform.localPosition += new Vector3(delta, 0, 0);
                    }
                }
                else
                {
                    Door_Main.transform.localPosition += new Vector3(delta, 0, 0);
                    if (Door_Sub != null) Door_Sub.transform.localPosition += new Vector3(delta, 0, 0);
                    if (Door_Main_2 != null)
                    {
                        Door_Main_2.transform.localPosition -= new Vector3(delta, 0, 0);
                        if (Door_Sub_2 != null) Door_Sub_2.transform.localPosition -= new Vector3(delta, 0, 0);
                    }
                }
            }
            // Advances one step per rendered frame; a door_speed of zero never reaches door_way,
            // so busy stays set.
            yield return new WaitForEndOfFrame();
        } while (door_value < door_way);

        busy = false;
    }
}
