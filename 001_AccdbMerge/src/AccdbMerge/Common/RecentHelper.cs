using MssqlMerge.Data;
using MssqlMerge;
using GarmeZo.Updates;
using static MssqlMerge.Utils.SqlClientEx;

namespace AccdbMerge.Common
{
	public class RecentHelper
	{
		/// <summary>
		/// A compile-time false, so code guarded by this flag never runs.
		/// </summary>
		const bool Verbose = false;
	}
}
