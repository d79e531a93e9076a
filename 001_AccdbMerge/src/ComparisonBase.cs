/// <summary>
/// Base of the comparisons of a left and a right side.
/// </summary>
abstract class ComparisonBase
{
}
