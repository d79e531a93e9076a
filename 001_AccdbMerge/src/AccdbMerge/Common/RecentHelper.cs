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

		internal const int MaxRecentPairs = 20;

		/// <summary>A side opened by connection string takes server, database, authentication and user from it.</summary>
		internal static RecentSingle FromOpenInfo(ProjectOpenInfo info)
		{
			var save = info.OpenedWithSavePasswords;
			if (!info.HasConnString)
				return new RecentSingle
				{
					Type = DataSourceType.MSSQL,
					ServerName = info.ServerName,
					// a server's default database: the recent list matches and deletes by name
					Database = info.Database ?? string.Empty,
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
		/// Same databases by the recent list's delete rule: database, plus server for MSSQL, trimmed, ignoring case.
		/// </summary>
		internal static bool IsSamePair(Settings.RecentPair a, Settings.RecentPair b) =>
			SameSide(a.Left, b.Left) && SameSide(a.Right, b.Right);

		static bool SameSide(RecentSingle a, RecentSingle b) =>
			string.Equals(ServerKey(a), ServerKey(b), System.StringComparison.CurrentCultureIgnoreCase)
			&& string.Equals(a?.Database?.Trim(), b?.Database?.Trim(), System.StringComparison.CurrentCultureIgnoreCase);

		static string ServerKey(RecentSingle side) => side?.Type == DataSourceType.MSSQL ? side.Server?.Trim() : null;

		/// <summary>The same pair is taken out, the new one goes first, and at most MaxRecentPairs stay.</summary>
		internal static Settings.RecentPair Record(System.Collections.Generic.List<Settings.RecentPair> list,
			ProjectOpenInfo left, ProjectOpenInfo right, System.DateTime time)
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
