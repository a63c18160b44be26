/*
 * Attaches a resource bundle cost to a game object as a component.
 */
using UnityEngine;

[System.Serializable]
public class ItemCost : MonoBehaviour
{
    public ResourceBundle cost;
}
