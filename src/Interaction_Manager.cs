/*
 * An empty MonoBehaviour component with no fields or behavior.
 */
using UnityEngine;

public class Interaction_Manager : MonoBehaviour
{
}
