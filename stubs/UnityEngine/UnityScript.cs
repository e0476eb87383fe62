// Part of a plain stand-in for the Unity engine: the bits of the UnityScript/Boo runtime that scripts
// converted from UnityScript still name.
using System.Globalization;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        /// <summary>UnityScript's "+": a string on either side concatenates ("x" + 5 is "x5"), else numbers add.</summary>
        public static object op_Addition(object a, object b)
        {
            if (a is string || b is string) return Text(a) + Text(b);
            if (a is int i && b is int j) return i + j;
            return System.Convert.ToDouble(a, CultureInfo.InvariantCulture) + System.Convert.ToDouble(b, CultureInfo.InvariantCulture);
        }
        public static string op_Addition(string a, string b) => a + b;
        public static string op_Addition(string a, object b) => a + Text(b);
        public static string op_Addition(object a, string b) => Text(a) + b;
        static string Text(object o) => System.Convert.ToString(o, CultureInfo.InvariantCulture);
    }
}

namespace UnityScript.Lang
{
    /// <summary>UnityScript's array helpers: an array's length as a UnityScript script reads it.</summary>
    public static class Extensions
    {
        public static int get_length(this System.Array array) => array.Length;
    }
}
