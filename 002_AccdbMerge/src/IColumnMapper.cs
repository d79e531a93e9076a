/// <summary>
/// The same contract as IGridBuilder&lt;T&gt;, under the name the exporters use.
/// </summary>
internal interface IColumnMapper<T> : IGridBuilder<T>
{
}
