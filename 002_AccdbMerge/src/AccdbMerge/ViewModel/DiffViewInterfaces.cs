/*
 * Declares nine public interfaces without members, so types can implement them and be tested for
 * them with is.
 */
namespace AccdbMerge.ViewModel
{
    public interface IResultsetPaged
    {
    }

    public interface ISplitViewable
    {
    }

    public interface IQuickFilterConsumer
    {
    }

    public interface IClosable
    {
    }

    public interface IDiffProfileSavable
    {
    }

    public interface IDiffTable
    {
    }

    public interface IFieldMappable
    {
    }

    public interface IPagedView
    {
    }

    public interface ISelectableRows
    {
    }
}
