using System.Data.Common;
using MssqlMerge.Data;
using GarmeZo.Data;

partial class WildcardValue : ILicenseSource
{
	/// <summary>
	/// This value matches any name.
	/// </summary>
	internal const string Wildcard = "*";
}
