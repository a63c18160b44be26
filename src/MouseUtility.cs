/*
 * Paired cursor helpers: one shows and frees the cursor, the other hides it and locks it to the
 * centre of the view.
 */
using UnityEngine;

public static class MouseUtility
{
    public static void EnsureMouseVisible()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    public static void EnsureMouseHidden()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }
}
