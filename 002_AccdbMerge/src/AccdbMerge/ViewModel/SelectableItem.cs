/*
 * A named list item with a selection flag. IsItemSelected mirrors IsSelected. Only a real change
 * of the flag notifies both properties and calls the selectionChanged callback, when one is set.
 */
using System;

namespace AccdbMerge.ViewModel
{
    public class SelectableItem : ViewModelBase
    {
        string name;
        string name1;
        string name2;
        bool isSelected;
        Action selectionChanged;

        public string Name { get => name; set => SetProperty(ref name, value); }
        public string Name1 { get => name1; set => SetProperty(ref name1, value); }
        public string Name2 { get => name2; set => SetProperty(ref name2, value); }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (Set(ref isSelected, value))
                {
                    OnPropertyChanged(nameof(IsItemSelected));
                    selectionChanged?.Invoke();
                }
            }
        }

        public bool IsItemSelected { get => IsSelected; set => IsSelected = value; }
    }
}
