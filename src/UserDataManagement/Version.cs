/*
 * Holds the module's version numbers and a remark; VersionString joins Major and Minor with a dot,
 * giving "2.5", and leaves Revision out.
 */
using System;
using System.Globalization;

namespace UserDataManagement
{
    internal static class Version
    {
        internal static readonly uint Major = 2;
        internal static readonly uint Minor = 5;
        internal static readonly uint Revision = 0;

        internal static readonly string remark = "Fixed Upgrade to UniqueUserId";

        internal static string VersionString
        {
            get { return Major.ToString(CultureInfo.InvariantCulture) + "." + Minor.ToString(CultureInfo.InvariantCulture); }
        }
    }
}
