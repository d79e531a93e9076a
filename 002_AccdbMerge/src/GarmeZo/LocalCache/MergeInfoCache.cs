/*
 * Extends LocalCacheBase with an Item record that holds an ID, a string key, and left and right
 * dictionary-value strings. Those strings are private, so outside code can neither read nor set
 * them. ItemDetail nests a text with an active flag.
 */
namespace GarmeZo.LocalCache;


public class MergeInfoCache : LocalCacheBase
{
    public class Item
    {
        private string _leftDictionaryValues;
        private string _rightDictionaryValues;
        private long _id;
        private string _key;

        private string LeftDictionaryValues
        {
            get;
            set;
        }

        private string RightDictionaryValues
        {
            get;
            set;
        }

        public long ID { get; set; }
        public string Key { get; set; }

        internal class ItemDetail
        {
            private string _text;
            private bool _isActive;

            internal string Text { get; set; }
            internal bool IsActive { get; set; }
        }
    }
}
