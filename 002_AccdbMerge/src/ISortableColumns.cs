/*
 * Column sort state kept separately for the left and right side: a sort name, a nullable direction
 * and a sorted flag.
 */
using System.ComponentModel;

internal interface ISortableColumns
{
    string GetSortName(bool isLeft, string column);
    void SetSortDirection(bool isLeft, string column, ListSortDirection direction);
    ListSortDirection? GetSortDirection(bool isLeft, string column);
    bool IsSorted(bool isLeft, string column);
}
