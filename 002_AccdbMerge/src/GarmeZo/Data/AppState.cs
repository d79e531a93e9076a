/*
 * Holds one application-wide pair of compared projects, created lazily the first time Instance is
 * read. Left and Right expose the base sides cast to Project, so a non-null side of another type
 * throws InvalidCastException when read.
 */
using System.Windows;
using MssqlMerge.Data;

namespace GarmeZo.Data;


public class AppState : XAppState<ProjectOpenInfo, ProjectItemType, ProjectItemBase>
{
    private static AppState _instance;
    private Diff<ProjectOpenInfo, ProjectItemType, ProjectItemBase> _diff;

    public static AppState Instance
    {
        get => _instance ?? (_instance = new AppState());
    }

    public new Project Left
    {
        get => (Project)base.Left;
        set => base.Left = value;
    }

    public new Project Right
    {
        get => (Project)base.Right;
        set => base.Right = value;
    }

    public Diff<ProjectOpenInfo, ProjectItemType, ProjectItemBase> Diff
    {
        get;
        private set;
    }
}
