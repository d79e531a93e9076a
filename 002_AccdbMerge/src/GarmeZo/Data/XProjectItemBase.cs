/*
 * Base for a project item. It carries a name, optional timestamps, sort index, hidden flag, notes
 * and overridable text. Items order by name without regard to case.
 */
using System;

namespace GarmeZo.Data {
  public abstract partial class XProjectItemBase : IComparable, IName {
    private string name;

    public string Name { get => name; set => name = value; }

    /// <summary>
    /// Items sort by name, ignoring case; anything that is not an item sorts after them.
    /// </summary>
    public int CompareTo(object obj) {
      if (!(obj is XProjectItemBase other))
        return -1;
      // Example: "alpha" against "Beta" is negative, and "ABC" against "abc" is zero. A null Name
      // sorts before any non-null name.
      return String.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
    }

    private string category;

    /// <summary>
    /// Virtual, so subclasses may compute the category. The base returns the private field.
    /// </summary>
    internal virtual string Category => category;

    private DateTime? dateCreated;

    public DateTime? DateCreated { get => dateCreated; internal set => dateCreated = value; }

    private DateTime? dateModified;

    public DateTime? DateModified { get => dateModified; internal set => dateModified = value; }

    private int? sortIndex;

    internal int? SortIndex { get => sortIndex; set => sortIndex = value; }


    private bool? isHidden;

    protected string _text;

    /// <summary>
    /// Reads the Text property, not _text, so a subclass that overrides Text also changes HasText.
    /// </summary>
    public virtual bool HasText => !String.IsNullOrEmpty(Text);

    internal bool? IsHidden { get => isHidden; set => isHidden = value; }


    public virtual string Text {
      get => _text;
      set => _text = value;
    }

    private string notes;

    internal string Notes { get => notes; set => notes = value; }
  }
}
