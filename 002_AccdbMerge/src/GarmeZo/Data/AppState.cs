using System.Windows;
using MssqlMerge.Data;

namespace GarmeZo.Data;


/// <summary>
/// Application state typed to this tool's project, item-type and item-base types.
/// </summary>
public class AppState : XAppState<ProjectOpenInfo, ProjectItemType, ProjectItemBase>
{
    /// <summary>
    /// Single shared instance, reached through Instance.
    /// </summary>
    private static AppState _instance;
    private Diff<ProjectOpenInfo, ProjectItemType, ProjectItemBase> _diff;

    public static AppState Instance
    {
        get;
    }

    /// <summary>
    /// These hide the base Left and Right with the concrete Project type.
    /// </summary>
    public Project Left
    {
        get;
        set;
    }

    public Project Right
    {
        get;
        set;
    }

    public Diff<ProjectOpenInfo, ProjectItemType, ProjectItemBase> Diff
    {
        get;
        private set;
    }
}
