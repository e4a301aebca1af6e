/*
 * Holds a dotted version of up to four integers and compares versions field by field. A Build of
 * -1 marks a missing build number. Equality and the ordering operators compare builds only when
 * both sides have one. Greater-than and less-than are defined as the negations of <= and >=.
 */
using UnityEngine;
using System;

namespace EVDAFEN
{
    public struct VersionNumber
    {
        public int Major;
        public int Minor;
        public int Revision;
        public int Build;
        
        public VersionNumber(string pVersion)
        {
            // With these defaults "1.2" becomes 1.2.0 with no build. Text beyond the fourth dot is
            // ignored.
            Major = Minor = Revision = 0;
            Build = -1;
            if (!string.IsNullOrEmpty(pVersion))
            {
                // should always be X.X.X.X (where X = a number) but we will only parse however many numbers are there.
                var parts = pVersion.Split('.');
                // One failed part, such as in "1.x.3", resets every field to the defaults rather
                // than keeping the parts that did parse.
                bool success = true;
                if (parts.Length >= 1)
                    success &= int.TryParse(parts[0], out Major);
                if (parts.Length >= 2)
                    success &= int.TryParse(parts[1], out Minor);
                if (parts.Length >= 3)
                    success &= int.TryParse(parts[2], out Revision);
                if (parts.Length >= 4)
                    success &= int.TryParse(parts[3], out Build);
                
                if (!success)
                {
                    Debug.LogWarning(string.Format("Failed to parse version string \"{0}\"", pVersion));
                    Major = Minor = Revision = 0;
                    Build = -1;
                }
            }
        }
        
        public bool HasBuildNumber
        {
            // A parsed negative build also counts as missing.
            get { return Build >= 0; }
        }
        
        public override bool Equals(System.Object obj)
        {
            if (obj is VersionNumber)
            {
                var o = (VersionNumber) obj;
                if (Major != o.Major || Minor != o.Minor || Revision != o.Revision)
                    return false;
                if (HasBuildNumber && o.HasBuildNumber && Build != o.Build)
                    return false; // only compare builds if both have build numbers.
                return true;
            }
            return false;
        }
        
        // the build number is left out because Equals ignores it when only one side has one.
        public override int GetHashCode()
        {
            // For example, 1.2.3 hashes to 1^2^3 = 0.
            return (Major ^ Minor ^ Revision);
        }
        
        public override string ToString()
        {
            return ToString(true);
        }
        
        // print data, you can avoid printing the build number by setting includeBuild to false.
        public string ToString(bool includeBuild)
        {
            string ret = Major.ToString();
            if (Minor >= 0)
                ret = ret + "." + Minor.ToString();
            if (Revision >= 0)
                ret = ret + "." + Revision.ToString();
            if (includeBuild && Build >= 0)
                ret = ret + "." + Build.ToString();
            return ret;
        }
        
        public static bool operator==(VersionNumber lhs, VersionNumber rhs)
        {
            return lhs.Equals(rhs);
        }
        
        public static bool operator!=(VersionNumber lhs, VersionNumber rhs)
        {
            return !(lhs == rhs);
        }

        public static bool operator <=(VersionNumber lhs, VersionNumber rhs)
        {
            // Compares Major, then Minor, then Revision, and returns false at the first field
            // where lhs is larger. Equal versions give true.
            if (lhs.Major > rhs.Major) return false;
            if (lhs.Major == rhs.Major && lhs.Minor > rhs.Minor) return false;
            if (lhs.Major == rhs.Major && lhs.Minor == rhs.Minor && lhs.Revision > rhs.Revision) return false;
            if (lhs.HasBuildNumber && rhs.HasBuildNumber
                && lhs.Major == rhs.Major && lhs.Minor == rhs.Minor && lhs.Revision == rhs.Revision
                && lhs.Build > rhs.Build) return false;
            return true;
        }

        public static bool operator >(VersionNumber lhs, VersionNumber rhs)
        {
            return !(lhs <= rhs);
        }

        public static bool operator >=(VersionNumber lhs, VersionNumber rhs)
        {
            if (lhs.Major < rhs.Major) return false;
            if (lhs.Major == rhs.Major && lhs.Minor < rhs.Minor) return false;
            if (lhs.Major == rhs.Major && lhs.Minor == rhs.Minor && lhs.Revision < rhs.Revision) return false;
            if (lhs.HasBuildNumber && rhs.HasBuildNumber
                && lhs.Major == rhs.Major && lhs.Minor == rhs.Minor && lhs.Revision == rhs.Revision
                && lhs.Build < rhs.Build) return false;
            return true;
        }
        
        public static bool operator <(VersionNumber lhs, VersionNumber rhs)
        {
            return !(lhs >= rhs);
        }
    }
}
