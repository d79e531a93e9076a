/*
 * Holds two items to compare, each given as a name, a diff key and a flag for whether it comes
 * from the right side; Name1 goes with DiffKey1 and IsRight1, and Name2 with DiffKey2 and
 * IsRight2.
 */
namespace AccdbMerge.ViewModel
{
    public class CompareSelectedNames
    {
        private string name1;
        private string diffKey1;
        private bool isRight1;
        private string name2;
        private string diffKey2;
        private bool isRight2;

        public string Name1 { get; set; }

        public string DiffKey1 { get; set; }

        public bool IsRight1 { get; set; }

        public string Name2 { get; set; }

        public string DiffKey2 { get; set; }

        public bool IsRight2 { get; set; }
    }
}
