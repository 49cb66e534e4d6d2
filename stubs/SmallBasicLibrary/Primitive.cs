// Stands in for Microsoft Small Basic's library (Microsoft.SmallBasic.Library), which no
// registry serves: a small working replacement holding only what Teleporter calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.SmallBasic.Library
{
    // The type of every Small Basic value: text, a number written as text, or an array.
#pragma warning disable 660, 661 // == compares values as Small Basic does; nothing hashes them
    public struct Primitive
    {
        private string text;
        private Dictionary<string, Primitive> items;

        public static implicit operator Primitive(string value) { return new Primitive { text = value }; }
        public static implicit operator Primitive(int value) { return (decimal)value; }
        public static implicit operator Primitive(double value) { return (decimal)value; }
        public static implicit operator Primitive(decimal value) { return value.ToString("0.############################", CultureInfo.InvariantCulture); }
        public static implicit operator Primitive(bool value) { return value ? "True" : "False"; }

        public override string ToString()
        {
            return items == null ? text ?? "" : string.Concat(items.Select(item => item.Key + "=" + item.Value.ToString() + ";"));
        }

        internal bool IsNumber(out decimal number)
        {
            string value = ToString();
            number = 0;
            return value.Length == 0 || decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        internal decimal Number
        {
            get { decimal number; return IsNumber(out number) ? number : 0; }
        }

        public static Primitive operator +(Primitive a, Primitive b)
        {
            decimal x, y;
            return a.IsNumber(out x) && b.IsNumber(out y) ? (Primitive)(x + y) : a.ToString() + b.ToString();
        }

        public static Primitive operator -(Primitive a, Primitive b) { return a.Number - b.Number; }
        public static Primitive operator *(Primitive a, Primitive b) { return a.Number * b.Number; }
        public static Primitive operator /(Primitive a, Primitive b) { return a.Number / b.Number; }

        public static Primitive operator ==(Primitive a, Primitive b) { return Equal(a, b); }
        public static Primitive operator !=(Primitive a, Primitive b) { return !Equal(a, b); }
        public static Primitive operator <(Primitive a, Primitive b) { return a.Number < b.Number; }
        public static Primitive operator >(Primitive a, Primitive b) { return a.Number > b.Number; }
        public static Primitive operator <=(Primitive a, Primitive b) { return a.Number <= b.Number; }
        public static Primitive operator >=(Primitive a, Primitive b) { return a.Number >= b.Number; }

        // Numbers compare as numbers; text, and the empty value, compare as text without case.
        private static bool Equal(Primitive a, Primitive b)
        {
            decimal x, y;
            string left = a.ToString(), right = b.ToString();
            if (left.Length > 0 && right.Length > 0 && a.IsNumber(out x) && b.IsNumber(out y))
            {
                return x == y;
            }
            return string.Equals(left, right, StringComparison.OrdinalIgnoreCase);
        }

        public static Primitive op_And(Primitive a, Primitive b) { return ConvertToBoolean(a) && ConvertToBoolean(b); }
        public static Primitive op_Or(Primitive a, Primitive b) { return ConvertToBoolean(a) || ConvertToBoolean(b); }

        public static bool ConvertToBoolean(Primitive value)
        {
            return string.Equals(value.ToString(), "True", StringComparison.OrdinalIgnoreCase);
        }

        // Arrays are values: setting an index gives a new array and leaves the old one as it was.
        public static Primitive SetArrayValue(Primitive value, Primitive array, Primitive index)
        {
            var changed = new Dictionary<string, Primitive>(array.Items(), StringComparer.OrdinalIgnoreCase);
            changed[index.ToString()] = value;
            return new Primitive { items = changed };
        }

        public static Primitive GetArrayValue(Primitive array, Primitive index)
        {
            Primitive value;
            return array.Items().TryGetValue(index.ToString(), out value) ? value : "";
        }

        // An array written as text ("1=2;2=2;3=0") reads as that array.
        private Dictionary<string, Primitive> Items()
        {
            if (items != null)
            {
                return items;
            }
            var parsed = new Dictionary<string, Primitive>(StringComparer.OrdinalIgnoreCase);
            foreach (string pair in (text ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0)
                {
                    parsed[pair.Substring(0, equals)] = pair.Substring(equals + 1);
                }
            }
            return parsed;
        }
    }
}
