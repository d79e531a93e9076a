/*
 * Maps a value to the registry kind used to store it: int gives DWord, long gives QWord, string
 * arrays give MultiString, byte arrays give Binary, and anything else, null included, gives
 * String.
 */
using Microsoft.Win32;

namespace MssqlMerge.Utils
{
    public static class Util
    {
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
