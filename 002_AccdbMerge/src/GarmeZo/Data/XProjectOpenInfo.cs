/*
 * Abstract description of how to open a project. It holds the file path and whether passwords were
 * saved, and subclasses implement connecting, a display name and running SQL. StartOperation takes
 * a cancellation source and a message callback.
 */
using System;
using System.Data.Common;
using System.Threading;

namespace GarmeZo.Data {

  public abstract class XProjectOpenInfo {
    private bool openedWithSavePasswords;
    public bool OpenedWithSavePasswords {
      get => openedWithSavePasswords;
      set => openedWithSavePasswords = value;
    }

    private string filePath;

    internal string FilePath { get => filePath; set => filePath = value; }


    /// <summary>
    /// Defaults let callers omit all three arguments; progress may be null.
    /// </summary>
    internal abstract DbConnection OpenConnection(bool withoutDatabase = false, bool unopened = false, IProjectActions progress = null);

    internal abstract string GetDisplayName();

    /// <summary>
    /// The caller keeps the CancellationTokenSource to cancel the operation, and onMessage receives
    /// text messages while the operation runs.
    /// </summary>
    internal abstract DataSetState StartOperation(string sql, CancellationTokenSource cancellationTokenSource, Action<string> onMessage);
  }
}
