using System;

namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// List entry with a selection flag and a name for each side plus a shared name.
    /// </summary>
    public class SelectableItem : ViewModelBase
    {
        string name;
        string name1;
        string name2;
        bool isSelected;
        Action selectionChanged;

        public string Name { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }

        public bool IsSelected { get; set; }
    }
}
