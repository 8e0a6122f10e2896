/*
 * Translates a WPF Key into the character it would type, reading the modifier state itself rather
 * than taking it from an event. Letters follow Caps Lock and Shift together, the digit row and
 * punctuation follow Shift only, and number-pad and operator keys ignore both. A key with no
 * mapping, or any press while Ctrl or Alt is held, yields '\0', so callers must treat '\0' as "no
 * character".
 */
using System;
using System.Windows.Input;

namespace Selvivik.Entities
{
    public static class KeyBoardListener
    {
        /// <summary>
        /// Modifier state is queried live when this runs, so it reflects the keyboard at call time,
        /// not necessarily at the moment the key event was raised.
        /// </summary>
        public static char KeyToChar(Key key)
        {
            // Any Ctrl or Alt combination is rejected before the switch, so for example Ctrl+C
            // gives '\0' rather than 'c'.
            if (Keyboard.IsKeyDown(Key.LeftAlt) ||
                Keyboard.IsKeyDown(Key.RightAlt) ||
                Keyboard.IsKeyDown(Key.LeftCtrl) ||
                Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return '\0'; // Alt-codes not supported
            }
            // This is the Caps Lock toggle state, not whether the key is held down.
            bool isCapsLockOn = System.Console.CapsLock;
            bool isShiftActive = Keyboard.IsKeyDown(Key.LeftShift) ||
                Keyboard.IsKeyDown(Key.RightShift);
            // Caps Lock and Shift cancel each other out: Caps on with Shift held gives lower case,
            // either one alone gives upper case, and neither gives lower case.
            bool isUpperCase = (isCapsLockOn && !isShiftActive) ||
                (!isCapsLockOn && isShiftActive);
            // Based on http://msdn.microsoft.com/en-us/library/system.windows.input.key.aspx
            switch (key)
            {
                // Enter maps to a line feed, not a carriage return.
                case Key.Enter:
                    return '\n';
                // Only letters use the combined isUpperCase, so only they react to Caps Lock.
                case Key.A:
                    return isUpperCase ? 'A' : 'a';
                case Key.B:
                    return isUpperCase ? 'B' : 'b';
                case Key.C:
                    return isUpperCase ? 'C' : 'c';
                case Key.D:
                    return isUpperCase ? 'D' : 'd';
                case Key.E:
                    return isUpperCase ? 'E' : 'e';
                case Key.F:
                    return isUpperCase ? 'F' : 'f';
                case Key.G:
                    return isUpperCase ? 'G' : 'g';
                case Key.H:
                    return isUpperCase ? 'H' : 'h';
                case Key.I:
                    return isUpperCase ? 'I' : 'i';
                case Key.J:
                    return isUpperCase ? 'J' : 'j';
                case Key.K:
                    return isUpperCase ? 'K' : 'k';
                case Key.L:
                    return isUpperCase ? 'L' : 'l';
                case Key.M:
                    return isUpperCase ? 'M' : 'm';
                case Key.N:
                    return isUpperCase ? 'N' : 'n';
                case Key.O:
                    return isUpperCase ? 'O' : 'o';
                case Key.P:
                    return isUpperCase ? 'P' : 'p';
                case Key.Q:
                    return isUpperCase ? 'Q' : 'q';
                case Key.R:
                    return isUpperCase ? 'R' : 'r';
                case Key.S:
                    return isUpperCase ? 'S' : 's';
                case Key.T:
                    return isUpperCase ? 'T' : 't';
                case Key.U:
                    return isUpperCase ? 'U' : 'u';
                case Key.V:
                    return isUpperCase ? 'V' : 'v';
                case Key.W:
                    return isUpperCase ? 'W' : 'w';
                case Key.X:
                    return isUpperCase ? 'X' : 'x';
                case Key.Y:
                    return isUpperCase ? 'Y' : 'y';
                case Key.Z:
                    return isUpperCase ? 'Z' : 'z';
                // The digit row ignores Caps Lock; with Shift it gives a fixed symbol set, e.g.
                // Shift+D2 gives '@', whatever keyboard layout is active.
                case Key.D0:
                    return isShiftActive ? ')' : '0';
                case Key.D1:
                    return isShiftActive ? '!' : '1';
                case Key.D2:
                    return isShiftActive ? '@' : '2';
                case Key.D3:
                    return isShiftActive ? '#' : '3';
                case Key.D4:
                    return isShiftActive ? '$' : '4';
                case Key.D5:
                    return isShiftActive ? '%' : '5';
                case Key.D6:
                    return isShiftActive ? '^' : '6';
                case Key.D7:
                    return isShiftActive ? '&' : '7';
                case Key.D8:
                    return isShiftActive ? '*' : '8';
                case Key.D9:
                    return isShiftActive ? '(' : '9';
                // Punctuation keys pick between two fixed characters by Shift alone, ignoring Caps
                // Lock.
                case Key.OemPlus:
                    return isShiftActive ? '+' : '=';
                case Key.OemMinus:
                    return isShiftActive ? '_' : '-';
                case Key.OemQuestion:
                    return isShiftActive ? '?' : '/';
                case Key.OemComma:
                    return isShiftActive ? '<' : ',';
                case Key.OemPeriod:
                    return isShiftActive ? '>' : '.';
                case Key.OemOpenBrackets:
                    return isShiftActive ? '{' : '[';
                case Key.OemQuotes:
                    return isShiftActive ? '"' : '\'';
                case Key.OemSemicolon:
                    return isShiftActive ? ':' : ';';
                case Key.Oem3:
                    return isShiftActive ? '~' : '`';
                case Key.Oem5:
                    return isShiftActive ? '|' : '\\';
                case Key.Oem6:
                    return isShiftActive ? '}' : ']';
                // Tab and Space give their characters whatever other modifiers, apart from Ctrl
                // and Alt, are held.
                case Key.Tab:
                    return '\t'; // Reference: http://msdn.microsoft.com/en-us/library/system.console.readkey.aspx
                case Key.Space:
                    return ' ';   // Reference: http://msdn.microsoft.com/en-us/library/system.console.readkey.aspx
                // Number-pad digits come back regardless of Num Lock or Shift, since neither is
                // checked here.
                case Key.NumPad0:
                    return '0';
                case Key.NumPad1:
                    return '1';
                case Key.NumPad2:
                    return '2';
                case Key.NumPad3:
                    return '3';
                case Key.NumPad4:
                    return '4';
                case Key.NumPad5:
                    return '5';
                case Key.NumPad6:
                    return '6';
                case Key.NumPad7:
                    return '7';
                case Key.NumPad8:
                    return '8';
                case Key.NumPad9:
                    return '9';
                // Number-pad operators likewise ignore every modifier.
                case Key.Subtract:
                    return '-';
                case Key.Add:
                    return '+';
                case Key.Decimal:
                    return '.'; // Reference: http://msdn.microsoft.com/en-us/library/system.console.readkey.aspx
                case Key.Divide:
                    return '/'; // Reference: http://msdn.microsoft.com/en-us/library/system.console.readkey.aspx
                case Key.Multiply:
                    return '*';
                // Unlisted keys, such as Backspace, arrows and function keys, give '\0', the same
                // value as a rejected Ctrl or Alt press, so the two cases can't be told apart by
                // the result.
                default:
                    return '\0';
            }

        }
    }
}
