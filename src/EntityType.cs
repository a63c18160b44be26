/// <summary>
/// Five unit roles, numbered 0 to 4 in declaration order.
/// </summary>
public enum EntityType
{
    Melee,
    Ranged,
    Tank,
    Support,
    Suizide
}
