/*
 * An asset holding one ResourceBundle, made from the Economy/Resource Preset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ResourcePreset", menuName = "Economy/Resource Preset")]
public class ResourcePreset : ScriptableObject
{
    public ResourceBundle resources;
}
