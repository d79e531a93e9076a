/*
 * Static list of timestamped command entries with string arguments, and a get-only Label.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal class HistoryLog {
  private static List<Tuple<DateTime, CommandId, string[]>> entries;

  public static string Label {
    [MethodImpl(MethodImplOptions.NoInlining)]
    get;
  }
}
