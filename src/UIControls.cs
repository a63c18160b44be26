using UnityEngine;

/// <summary>
/// Start and Update are empty and do nothing per frame.
/// </summary>
public class UIControls : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
