/*
 * Converts ammo one unit at a time against the economy's current resources, using one shared loss
 * rate that SetLossRate keeps within 0..1.
 */
using UnityEngine;

public class ConvertManager : MonoBehaviour
{
    public static ConvertManager Instance { get; private set; }

    [Header("Globale Verlustquote (0.25 = 25%)")]
    [Range(0f, 1f)]
    public float globalLossRate = 0.25f;

    void Awake()
    {
        // A second instance destroys itself and keeps the first.
        if (Instance != null) { Destroy(gameObject); return; }
        Instance = this;
    }

    public bool Convert(AmmoConversion type, int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            // One conversion per loop pass. At the first failure the method returns false, and the
            // units converted before it are not undone here. An amount of 0 or less returns true
            // without converting anything.
            bool result = ResourceConverter.TryConvertAmmo(
                ref EconomyManager.Instance.current,
                type,
                globalLossRate);
            if (!result) return false;
        }
        return true;
    }

    public void SetLossRate(float newRate)
    {
        globalLossRate = Mathf.Clamp01(newRate);
    }
}
