using Unity.Mathematics;

/// <summary>
/// Turns a rotation toward a direction by at most speed * dt degrees per call (speed in degrees per
/// second).
/// </summary>
public static class RotationMath
{
    /// <summary>
    /// Turns toward the upright rotation facing the direction's XZ heading (no pitch, no roll), so a
    /// tilted forward levels off; unchanged when the direction has no XZ length.
    /// </summary>
    public static quaternion SmoothHorizontalRotateTo(quaternion current, float3 direction, float dt, float speed)
    {
        if (math.lengthsq(direction.xz) < 1e-8f) return current;

        quaternion target = quaternion.LookRotationSafe(new float3(direction.x, 0f, direction.z), math.up());
        float angle = 2f * math.acos(math.min(math.abs(math.dot(current, target)), 1f));
        float maxStep = math.radians(speed) * dt;
        return angle <= maxStep ? target : math.slerp(current, target, maxStep / angle);
    }

    /// <summary>
    /// Pitch about local X toward the direction's elevation; positive X rotation tilts forward downward.
    /// </summary>
    public static quaternion SmoothVerticalRotateTo(quaternion current, float3 direction, float dt, float speed)
    {
        if (math.lengthsq(direction) < 1e-8f) return current;

        float3 forward = math.forward(current);
        float targetPitch = -math.atan2(direction.y, math.length(direction.xz));
        float currentPitch = -math.atan2(forward.y, math.length(forward.xz));

        float step = LimitedStep(targetPitch - currentPitch, math.radians(speed) * dt);
        return math.mul(current, quaternion.RotateX(step));
    }

    private static float LimitedStep(float delta, float maxStep)
    {
        // Wrap to -PI..PI so the turn takes the short way round.
        delta = math.atan2(math.sin(delta), math.cos(delta));
        return math.clamp(delta, -maxStep, maxStep);
    }
}
