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

		/// <summary>
		/// The most pairs the recent list keeps, as the settings cap it when they are read.
		/// </summary>
		internal const int MaxRecentPairs = 20;

		/// <summary>
		/// One side as the recent list stores it: server, database, authentication, user,
		/// password (only when the open saved passwords) and connection string of the open info.
		/// A side opened by connection string takes server, database, authentication and user
		/// from it, and keeps its password only when passwords are saved.
		/// </summary>
		internal static RecentSingle FromOpenInfo(ProjectOpenInfo info)
		{
			var save = info.OpenedWithSavePasswords;
			if (!info.HasConnString)
				return new RecentSingle
				{
					Type = DataSourceType.MSSQL,
					ServerName = info.ServerName,
					Database = info.Database,
					Authentication = info.Authentication,
					UserName = info.UserName,
					Password = save ? info.Password : null,
				};
			var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(info.ConnString);
			var single = new RecentSingle
			{
				Type = DataSourceType.MSSQL,
				ServerName = builder.DataSource,
				Database = builder.InitialCatalog,
				Authentication = builder.IntegratedSecurity ? Authentication.Windows : Authentication.SqlServer,
				UserName = builder.IntegratedSecurity ? null : builder.UserID,
				Password = save && !builder.IntegratedSecurity ? builder.Password : null,
			};
			if (!save)
				builder.Remove("Password");
			single.ConnString = builder.ConnectionString;
			return single;
		}

		/// <summary>
		/// Whether two pairs name the same databases, by the rule the recent list deletes by:
		/// database of each side, and its server when the side is MSSQL, trimmed and ignoring
		/// case.
		/// </summary>
		internal static bool IsSamePair(Settings.RecentPair a, Settings.RecentPair b) =>
			SameSide(a.Left, b.Left) && SameSide(a.Right, b.Right);

		static bool SameSide(RecentSingle a, RecentSingle b) =>
			string.Equals(ServerKey(a), ServerKey(b), System.StringComparison.CurrentCultureIgnoreCase)
			&& string.Equals(a?.Database?.Trim(), b?.Database?.Trim(), System.StringComparison.CurrentCultureIgnoreCase);

		static string ServerKey(RecentSingle side) => side?.Type == DataSourceType.MSSQL ? side.Server?.Trim() : null;

		/// <summary>
		/// Records a pair that opened on both sides: the same pair recorded before is taken out,
		/// the new one goes first with the time of the open, and the list keeps at most
		/// MaxRecentPairs pairs. Returns the recorded pair.
		/// </summary>
		internal static Settings.RecentPair Record(System.Collections.Generic.List<Settings.RecentPair> list, ProjectOpenInfo left, ProjectOpenInfo right, System.DateTime time)
		{
			var pair = new Settings.RecentPair { DateTime = time, Left = FromOpenInfo(left), Right = FromOpenInfo(right) };
			list.RemoveAll(x => IsSamePair(x, pair));
			list.Insert(0, pair);
			if (list.Count > MaxRecentPairs)
				list.RemoveRange(MaxRecentPairs, list.Count - MaxRecentPairs);
			return pair;
		}
	}
}
