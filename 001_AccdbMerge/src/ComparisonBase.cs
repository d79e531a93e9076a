/// <summary>
/// An abstract class with no members, so it can only be derived from.
/// </summary>
abstract class ComparisonBase
{
}
