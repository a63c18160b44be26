/*
 * A component holding only a public title string, with no behavior of its own.
 */
using UnityEngine;
using UnityEngine.Events;


[RequireComponent(typeof(Interaction))]
public class Interaction_Override : MonoBehaviour
{
    public string title;
}
