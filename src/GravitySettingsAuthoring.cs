/*
 * Bakes the inspector's gravity and ground-contact settings into a single GravitySettings
 * component on an entity with no transform usage, so systems can read them as one shared set of
 * values.
 */
using Unity.Entities;
using UnityEngine;

public class GravitySettingsAuthoring : MonoBehaviour
{
    [Header("⚙️ Gravitationseinstellungen")]
    [Tooltip("Beschleunigung durch Schwerkraft in m/s².\nStandardwert 9.81 entspricht der Erdgravitation.")]
    [SerializeField] private float acceleration = 9.81f;
    [Tooltip("Maximale Fallgeschwindigkeit in m/s, um unendliche Beschleunigung zu vermeiden.\nWenn Einheiten sehr schnell fallen, wird ihre Geschwindigkeit auf diesen Wert begrenzt.")]
    [SerializeField] float maxFallSpeed = 60f;

    [Header("🦶 Bodenerkennung")]
    [Tooltip("Maximaler Abstand (in Metern), in dem der Boden als 'berührt' gilt.\nGrößere Werte machen das Aufsetzen toleranter, aber ungenauer.")]
    [SerializeField] private float groundSnap = 0.05f;
    [Tooltip("Vertikaler Versatz vom Pivot-Punkt des Modells bis zu den Füßen.\nBeispiel: Wenn der Pivot in der Mitte des Modells liegt und die Figur 1.8 m groß ist,\nliegt der Fußversatz bei etwa 0.9.")]
    [SerializeField] float footOffset = 0.9f;

    [Tooltip("Tiefpunkt für markierung als tot")]
    [SerializeField] float downBorder = -100;

    class Baker : Baker<GravitySettingsAuthoring>
    {
        /// <summary>
        /// Copies the five values one to one with no validation, so a zero or negative setting
        /// reaches the systems unchanged.
        /// </summary>
        public override void Bake(GravitySettingsAuthoring a)
        {
            var e = GetEntity(TransformUsageFlags.None);
            AddComponent(e, new GravitySettings
            {
                acceleration = a.acceleration,
                maxFallSpeed = a.maxFallSpeed,
                groundSnap = a.groundSnap,
                footOffset = a.footOffset,
                downBorder = a.downBorder
            });
        }
    }
}
