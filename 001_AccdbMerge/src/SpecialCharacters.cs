/*
 * Named character constants and the " / " display separator.
 */
using GarmeZo.Updates;

class SpecialCharacters
{
	internal const char LetterX = 'x';
	internal const char LetterU = 'u';
	internal const char Underscore = '_';
	internal const char AtSign = '@';
	internal const char Caret = '^';
	internal const char Plus = '+';
	internal const char Minus = '-';
	internal const char Tilde = '~';
	internal const string DisplaySeparator = " / ";
}
