using System;

namespace Framework
{
    /// <summary>
    /// A contact address as the add-in keeps it: "sip:" or "tel:" text. Two addresses are equal
    /// when their text is equal, ignoring case.
    /// </summary>
    public class AddinURI
    {
        public const string SipPrefix = "sip:";
        public const string TelPrefix = "tel:";

        /// <summary>
        /// The running bootstrapper, published before the managers are created.
        /// </summary>
        public static IBootstrapper Bootstrapper { get; set; }

        public AddinURI(string uri)
        {
            Uri = uri ?? String.Empty;
        }

        public string Uri { get; private set; }

        public bool IsSip
        {
            get { return Uri.StartsWith(SipPrefix, StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsTel
        {
            get { return Uri.StartsWith(TelPrefix, StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// Makes a TelURI for "tel:" text and an AddinURI for any other text; null or empty text
        /// gives null.
        /// </summary>
        public static AddinURI Create(string uri)
        {
            if (String.IsNullOrEmpty(uri))
            {
                return null;
            }
            if (uri.StartsWith(TelPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return new TelURI(uri);
            }
            return new AddinURI(uri);
        }

        public static bool IsNullOrEmpty(AddinURI uri)
        {
            return uri == null || String.IsNullOrEmpty(uri.Uri);
        }

        /// <summary>
        /// Compares with an address given as text, read the way Create reads it.
        /// </summary>
        public bool IntelligentEquals(string uri)
        {
            return Equals(Create(uri));
        }

        public override bool Equals(object obj)
        {
            AddinURI other = obj as AddinURI;
            return other != null && String.Equals(Uri, other.Uri, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Uri);
        }

        public override string ToString()
        {
            return Uri;
        }
    }
}
