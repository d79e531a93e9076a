using Microsoft.Win32;

namespace MssqlMerge.Utils
{
    /// <summary>
    /// Small helpers shared by the settings code.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The registry value kind that stores a value of this CLR type: int as DWORD, long as
        /// QWORD, string[] as multi-string, byte[] as binary, anything else as a string.
        /// </summary>
        public static RegistryValueKind GetRegistryValueKind(object value)
        {
            switch (value)
            {
                case int _:
                    return RegistryValueKind.DWord;
                case long _:
                    return RegistryValueKind.QWord;
                case string[] _:
                    return RegistryValueKind.MultiString;
                case byte[] _:
                    return RegistryValueKind.Binary;
                default:
                    return RegistryValueKind.String;
            }
        }
    }
}
