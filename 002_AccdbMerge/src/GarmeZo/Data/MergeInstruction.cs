// The merge files import this namespace; it holds none of the types the program uses.
namespace GarmeZo.Data.MergeInstruction { }
