// Namespaces that MergeExecutionViewModel.cs imports; they hold none of the types the program uses.
namespace MssqlMerge.BatchTool.Xml { }
namespace MssqlMerge.Data.ViewModel { }
namespace MssqlMerge.CheckIntegrity { }
