/*
 * Switches between a mission list and two sub panels, create and running, by deactivating one
 * GameObject and activating another; Reset returns to the list with both sub panels hidden.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class UIMissions : MonoBehaviour
{
    [SerializeField]
    private GameObject create;
    [SerializeField]
    private GameObject running;

    void Start()
    {
        // Ganz am Anfang nichts anzeigen
        if (create.activeSelf) create.SetActive(false);
        if (running.activeSelf) running.SetActive(false);
    }

    void OnEnable()
    {
        var root = GetComponent<UIDocument>().rootVisualElement;
        var createButton = root.Q<Button>("Create");
        var runningButton = root.Q<Button>("Running");

        createButton.RegisterCallback<ClickEvent>(_ => Create());

        runningButton.RegisterCallback<ClickEvent>(_ => Running());

        // Beim Aktivieren der Missions-Liste wird nichts automatisch aktiviert
    }

    public void Create()
    {
        // The list hides itself before the create panel is shown, so the two swap places.
        gameObject.SetActive(false);
        create.SetActive(true);
    }

    public void Running()
    {
        gameObject.SetActive(false);
        running.SetActive(true);
    }

    public void Reset()
    {
        // Wieder in den Startzustand
        if (create.activeSelf) create.SetActive(false);
        if (running.activeSelf) running.SetActive(false);
        gameObject.SetActive(true);
    }
}
