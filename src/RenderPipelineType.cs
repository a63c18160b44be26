/// <summary>
/// Names Unity's built-in, HDRP or URP render pipeline, with Unknown as the fourth value.
/// </summary>
public enum RenderPipelineType
{
    BuiltIn,
    HDRP,
    URP,
    Unknown
}
