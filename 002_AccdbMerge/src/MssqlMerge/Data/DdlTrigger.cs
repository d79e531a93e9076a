namespace MssqlMerge.Data
{
    public partial class DdlTrigger : TextProjectItem, IDiffSource
    {
        /// <summary>
        /// Private, so the script text can only be changed through this class.
        /// </summary>
        private string script;
    }
}
