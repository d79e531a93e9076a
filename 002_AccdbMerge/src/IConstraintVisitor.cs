/// <summary>
/// Visitor over diff sets that takes bounds and a level, and has a validation step.
/// </summary>
internal interface IConstraintVisitor
{
    void SetBounds(int left, int top, int right, int bottom, int level);
    void Visit(DiffSetBase diffSet);
    void Validate();
}
