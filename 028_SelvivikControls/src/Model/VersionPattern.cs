/*
 * Holds a four-part dotted version number and compares it with another one, typically a client
 * version against a repository version. The string constructor fills Major, Minor, BuildNumber and
 * ReVision in order, and both comparison methods look only at the first three parts and answer
 * true for a missing repository pattern.
 */
using System;

namespace Selvivik.Controls.Model
{
    public class VersionPattern
    {
        private int _major;

        public int Major
        {
            get { return _major; }
            set { _major = value; }
        }

        public int Minor { get; set; }

        public int BuildNumber { get; set; }

        public int ReVision { get; set; }

        public VersionPattern()
        {
        }

        public VersionPattern(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return;
            }
            string[] parts = version.Split('.');
            if (parts.Length > 0 && !int.TryParse(parts[0], out _major))
            {
                return;
            }
            if (parts.Length > 1)
            {
                Minor = int.Parse(parts[1]);
            }
            if (parts.Length > 2)
            {
                BuildNumber = int.Parse(parts[2]);
            }
            if (parts.Length > 3)
            {
                ReVision = int.Parse(parts[3]);
            }
        }

        /// <summary>
        /// Returns true when this version is strictly greater by Major, then Minor, then
        /// BuildNumber, or when the argument is null. For example, 1.4.0 against 1.3.9 gives true,
        /// and equal versions give false.
        /// </summary>
        public bool Compare(VersionPattern repositoryPattern)
        {
            if (repositoryPattern == null)
            {
                return true;
            }
            bool isGreater = Major > repositoryPattern.Major;
            if (!isGreater && Major == repositoryPattern.Major)
            {
                isGreater = Minor > repositoryPattern.Minor;
            }
            if (!isGreater && Major == repositoryPattern.Major && Minor == repositoryPattern.Minor)
            {
                isGreater = BuildNumber > repositoryPattern.BuildNumber;
            }
            return isGreater;
        }

        /// <summary>
        /// Returns true when this version is strictly lower over the same three parts, or when the
        /// argument is null. For example, 2.1.5 against 2.1.7 reaches the BuildNumber step and
        /// gives true, and 2.3.0 against 2.1.7 returns false early at the Minor check.
        /// </summary>
        public bool IsClientLowerVersion(VersionPattern repositoryPattern)
        {
            if (repositoryPattern == null)
            {
                return true;
            }
            if (Major > repositoryPattern.Major)
            {
                return false;
            }
            bool isLower = Major < repositoryPattern.Major;
            if (Major == repositoryPattern.Major && Minor > repositoryPattern.Minor)
            {
                return false;
            }
            if (!isLower)
            {
                isLower = Minor < repositoryPattern.Minor;
            }
            if (!isLower && Minor == repositoryPattern.Minor)
            {
                isLower = BuildNumber < repositoryPattern.BuildNumber;
            }
            return isLower;
        }
    }
}
