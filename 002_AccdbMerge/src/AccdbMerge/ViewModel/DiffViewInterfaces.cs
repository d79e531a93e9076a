namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Tab whose results are shown page by page.
    /// </summary>
    public interface IResultsetPaged
    {
    }

    /// <summary>
    /// Tab that can show its two sides split.
    /// </summary>
    public interface ISplitViewable
    {
    }

    /// <summary>
    /// Tab that takes the text of a QuickFilter.
    /// </summary>
    public interface IQuickFilterConsumer
    {
    }

    /// <summary>
    /// Item that can be closed by its owner.
    /// </summary>
    public interface IClosable
    {
    }

    /// <summary>
    /// Tab whose settings can be saved to the diff profile.
    /// </summary>
    public interface IDiffProfileSavable
    {
    }

    /// <summary>
    /// Tab that shows a table diff.
    /// </summary>
    public interface IDiffTable
    {
    }

    /// <summary>
    /// Tab whose fields can be mapped between the sides.
    /// </summary>
    public interface IFieldMappable
    {
    }

    /// <summary>
    /// View that moves through pages.
    /// </summary>
    public interface IPagedView
    {
    }

    /// <summary>
    /// Tab whose rows can be selected.
    /// </summary>
    public interface ISelectableRows
    {
    }
}
