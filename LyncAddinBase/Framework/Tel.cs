using System;
using System.Text;

namespace Framework
{
    /// <summary>
    /// A telephone number address.
    /// </summary>
    public class Tel : AddinURI
    {
        public static readonly Tel EMPTY = new Tel(String.Empty);

        public Tel(string uri)
            : base(uri)
        {
        }

        /// <summary>
        /// The number's digits, with a leading '+' kept: "tel:+49 (123) 45-6" gives "+49123456".
        /// </summary>
        public string DiallableNumber
        {
            get
            {
                StringBuilder number = new StringBuilder();
                string text = IsTel ? Uri.Substring(TelPrefix.Length) : Uri;
                foreach (char c in text)
                {
                    if (Char.IsDigit(c) || (c == '+' && number.Length == 0))
                    {
                        number.Append(c);
                    }
                }
                return number.ToString();
            }
        }
    }

    /// <summary>
    /// A Tel made from "tel:..." text.
    /// </summary>
    public class TelURI : Tel
    {
        public TelURI(string uri)
            : base(uri)
        {
        }
    }
}
