/*
 * Runs an elevator car: the state flags combine, and Switch_Door marks busy, then moves both the
 * car door and the floor door one way and flips the open flag. It clears busy only after both door
 * handles report idle. Level_Select shows a level UI, unlocks the cursor and wires its buttons;
 * confirm shows the chosen level, and either button relocks the cursor through Wave_Mode.
 */
using System.Collections;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UIElements;

public class Elevator_Handle : MonoBehaviour
{
    /// <summary>
    /// Flags, so values combine; for example, power and open together give 3.
    /// </summary>
    [System.Flags]
    public enum State
    {
        none = 0,
        power = 1 << 0,
        open = 1 << 1,
        moving = 1 << 2,
        locked = 1 << 3,
        busy = 1 << 4,
        broken = 1 << 5,
    }
    public State state;
    [SerializeField]
    float speed;
    [SerializeField]
    TextMeshProUGUI Level;
    [SerializeField]
    Elevator_Door_Handle elv_door;
    [SerializeField]
    Elevator_Door_Handle flr_door;
    [SerializeField]
    UIDocument level_ui;
    int level_select;
    /// <summary>
    /// Pads one-digit levels to two digits. For example, 7 becomes "07", -3 becomes "-03", and 12
    /// or -12 stay as they are.
    /// </summary>
    public void Set_Level(int level)
    {
        if (level < 10 && level >= 0)
        {
            Level.text = "0" + level;
        }
        else if (level < 0 && level > -10)
        {
            Level.text = "-0" + (level * -1);
        }
        else
            Level.text = level.ToString();
    }
    [ContextMenu("Switch_Doors")]
    public void Switch_Door()
    {
        // A second toggle is ignored until the door coroutine clears busy.
        if (state.HasFlag(State.busy)) return;
        state |= State.busy;
        StartCoroutine(door());
    }
    public void Move()
    {

    }
    public void Level_Select()
    {
        level_ui.enabled = true;
        UnityEngine.Cursor.lockState = CursorLockMode.None;
        Button confirm = level_ui.rootVisualElement.Q<Button>("confirm");
        Button abort = level_ui.rootVisualElement.Q<Button>("abort");
        SliderInt value = level_ui.rootVisualElement.Q<SliderInt>("value");
        // Seeded from the slider, so confirming without moving it uses the shown value.
        level_select = value.value;
        abort.RegisterCallback<ClickEvent>(click =>
        {
            level_ui.enabled = false;
            Wave_Mode();
        });
        value.RegisterValueChangedCallback(change =>
        {
            level_select = change.newValue;
        });
        confirm.RegisterCallback<ClickEvent>(click =>
        {
            Set_Level(level_select);
            Wave_Mode();
        }
        );
    }
    IEnumerator door()
    {
        if (state.HasFlag(State.open))
        {
            elv_door.Door_Close();
            flr_door.Door_Close();
            state &= ~State.open;
        }
        else
        {
            elv_door.Door_Open();
            flr_door.Door_Open();
            state |= State.open;
        }
        yield return new WaitForEndOfFrame();
        // Waits until both door slides finish before allowing another toggle.
        while (elv_door.busy || flr_door.busy)
        {
            yield return new WaitForEndOfFrame();
        }
        state &= ~State.busy;
    }
    void Wave_Mode()
    {
        UnityEngine.Cursor.lockState = CursorLockMode.Locked;
        level_ui.enabled = false;
    }
}
