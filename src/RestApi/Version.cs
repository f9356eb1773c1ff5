using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace RestApi
{
    /// <summary>
    /// This class holds all version releated information
    /// </summary>
    internal static class Version
    {
        /// <summary>
        /// Returns the major and minor version
        /// </summary>
        internal static string VersionString
        {
            get
            {
                // Invariant culture keeps the output independent of the thread culture. With Major
                // 1 and Minor 9 this gives "1.9"; Revision is not included.
                return Major.ToString(CultureInfo.InvariantCulture) + "." + Minor.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Major release
        /// </summary>
        internal static readonly UInt32 Major = 1;

        /// <summary>
        /// Minor release
        /// </summary>
        internal static readonly UInt32 Minor = 9;

        /// <summary>
        /// Revision number
        /// </summary>
        internal static readonly UInt32 Revision = 1;

        /// <summary>
        /// Free text only; nothing in this class reads it.
        /// </summary>
        internal static readonly string remark = "New methods alternative for obsolete exactDongleId";
    }
}
