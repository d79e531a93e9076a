/*
 * Extends LocalCacheBase with an Item record that pairs an ID and key with a result string.
 */
namespace GarmeZo.LocalCache;


public class MergeResultCache : LocalCacheBase
{
    public class Item
    {
        private long _id;
        private string _key;
        private string _result;

        public long ID { get; set; }
        public string Key { get; set; }
        public string Result { get; set; }
    }
}
