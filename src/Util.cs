/*
 * Splits level and configuration lines of the form key=value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using VBXSE;

namespace TalkingIsAFreeAction
{
    /// <summary>
    /// Reads "key=value" lines. A line without '=' is all key and all value.
    /// </summary>
    public static class Util
    {
        public static string ReadStringBeforeEquals(string line)
        {
            // Text before the first '=', for example "width=20" gives "width".
            return line.Split('=')[0];
        }

        public static string ReadStringAfterEquals(string line)
        {
            // IndexOf gives -1 without '=', so Substring(0) returns the whole line. "a=b=c" gives
            // "b=c".
            return line.Substring(line.IndexOf('=') + 1);
        }

        public static int ReadIntAfterEquals(string line)
        {
            // Convert.ToInt32 throws FormatException when the value is not a number, for example
            // "width=abc".
            return Convert.ToInt32(ReadStringAfterEquals(line));
        }
    }
}
