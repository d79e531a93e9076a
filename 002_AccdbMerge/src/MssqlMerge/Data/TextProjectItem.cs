/*
 * Base for schema objects held as SQL text, such as procedures and functions. Text stores the
 * script, and HasText is true for any non-null text, including an empty string. Header, Body and
 * Footer are three IndexPair markers kept alongside the text.
 */
using GarmeZo.Data;
using GarmeZo.LocalCache;
using GarmeZo.MergeUtil;

namespace MssqlMerge.Data
{
    public class TextProjectItem : ProjectItemBase
    {
        IndexPair body;
        IndexPair header;
        IndexPair footer;
        internal IndexPair Body
        {
            get => body;
            set => body = value;
        }
        internal IndexPair Header
        {
            get => header;
            set => header = value;
        }
        internal IndexPair Footer
        {
            get => footer;
            set => footer = value;
        }

        public override string Text { get; set; }
        ObjectCache<ProjectItemType> textCache;
        /// <summary>
        /// An empty string counts as text here, unlike Table, which requires non-empty text.
        /// </summary>
        public override bool HasText => Text != null;
        long? cacheKey;
        bool isLoaded;

        /// <summary>
        /// For the derived items, which set their own type.
        /// </summary>
        public TextProjectItem()
        {
        }

        /// <summary>
        /// Sets the item type given, for example ProjectItemType.Function.
        /// </summary>
        public TextProjectItem(ProjectItemType itemType)
        {
            ProjectItemType = itemType;
        }
    }
}
