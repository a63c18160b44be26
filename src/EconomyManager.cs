/*
 * Holds the current resource bundle. Start adds the start preset once, and each new-day event from
 * TimeManager adds the base and extra production. Callers can add or remove extra production and
 * check or spend costs against the current bundle.
 */
using UnityEngine;

public class EconomyManager : MonoBehaviour
{
    public ResourcePreset startPreset;

    [Header("Aktuelle Ressourcen")]
    public ResourceBundle current;

    [Header("Basisproduktion pro Tag")]
    public ResourceBundle baseProduction;

    [Header("Zusätzliche Produktion durch Gebäude etc.")]
    public ResourceBundle extraProduction;

    public static EconomyManager Instance { get; private set; }

    void Awake()
    {
        // A duplicate destroys itself and keeps the first instance.
        if (Instance != null) { Destroy(gameObject); return; }
        Instance = this;
    }

    void Start()
    {
        // Startressourcen setzen
        current += startPreset.resources;
    }

    void OnEnable()
    {
        // Finde den Event im TimeManager
        if (TimeManager.Instance != null)
            TimeManager.Instance.OnNewDay += RecalculateResources;
    }

    void OnDisable()
    {
        if (TimeManager.Instance != null)
            TimeManager.Instance.OnNewDay -= RecalculateResources;
    }

    /// <summary>
    /// Addiert die Tagesproduktion zu den aktuellen Ressourcen
    /// </summary>
    private void RecalculateResources()
    {
        // Both productions are added once per new day; extraProduction holds the sum of everything
        // passed to AddProduction minus RemoveProduction.
        current += baseProduction;
        current += extraProduction;
    }

    // --- Produktion hinzufügen oder entfernen ---
    public void AddProduction(ResourceBundle bundle)
    {
        extraProduction += bundle;
    }

    public void RemoveProduction(ResourceBundle bundle)
    {
        // Removing the same bundle that was added returns extraProduction to its earlier value.
        extraProduction -= bundle;
    }

    // --- Ressourcenverbrauch ---
    public bool TrySpend(ResourceBundle cost)
    {
        // All or nothing: nothing is subtracted unless the whole cost can be paid.
        if (!current.HasEnough(cost))
            return false;

        current -= cost;
        return true;
    }

    public bool CanSpend(ResourceBundle cost)
    {
        return current.HasEnough(cost);
    }
}
