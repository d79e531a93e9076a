/// <summary>
/// Applies a named on/off option and can also persist it.
/// </summary>
internal interface IOptionApplier
{
    void ApplyOption(bool enabled, bool persist, string name);
}
