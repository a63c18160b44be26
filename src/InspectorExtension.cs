/*
 * A static shortcut to Inspector.Instance, which is only set once Inspector's Awake has run.
 */
using UnityEngine;

public static class InspectorExtension
{
    public static void Inspect(Transform target) => Inspector.Instance.Inspect(target);
}
