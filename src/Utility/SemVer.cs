/*
 * Holds a three-part version number where any part may be null, standing for a wildcard printed as
 * "x", and compares, matches and parses such versions. Equality, hashing and ToString all stop at
 * the first null part, so later parts are ignored: (1, null, 5) equals (1, null, 0) and both print
 * as "1.x". Satisfies reads its argument as a range under the same wildcard rule, and CompareTo
 * orders part by part.
 */
using System;
using System.Globalization;
using System.Text;

namespace ElteVan.Mimicry.Utility
{
    // https://semver.org
    public class SemVer : IEquatable<SemVer>, IComparable<SemVer>
    {
        public static readonly SemVer zero = new SemVer(0, 0, 0);
        public static readonly SemVer currentVersion = Parse("1.14.0");
        /// <summary>
        /// Same major and minor as currentVersion, with the patch default of 0 filling in the rest,
        /// so 1.14.0.
        /// </summary>
        public static readonly SemVer minCompatibleVersion = new SemVer(currentVersion.Major, currentVersion.Minor);
        /// <summary>
        /// The null patch makes this the range 1.14.x, which every 1.14 patch satisfies.
        /// </summary>
        public static readonly SemVer compatibleRange = new SemVer(currentVersion.Major, currentVersion.Minor, null);

        public int? Major { get; }
        public int? Minor { get; }
        public int? Patch { get; }

        public SemVer(int? major = 0, int? minor = 0, int? patch = 0)
        {
            Major = major;
            Minor = minor;
            Patch = patch;
        }

        public override bool Equals(object obj)
        {
            return Equals((SemVer) obj);
        }

        public bool Equals(SemVer other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            // Compares the parts in order and stops once both sides hold null at the same
            // position, the same cut-off GetHashCode uses, so equal values hash alike.
            return Major == other.Major
                   && (Major == null && other.Major == null
                       || Minor == other.Minor
                       && (Minor == null && other.Minor == null
                           || Patch == other.Patch));
        }

        public override int GetHashCode()
        {
            HashCode hashCode = new HashCode();
            hashCode.Add(Major);
            if (!Major.HasValue)
            {
                return hashCode.ToHashCode();
            }

            hashCode.Add(Minor);
            if (!Minor.HasValue)
            {
                return hashCode.ToHashCode();
            }

            hashCode.Add(Patch);
            return hashCode.ToHashCode();
        }

        /// <summary>
        /// Prints null parts as x and drops everything after the first null: (1, 14, null) gives
        /// "1.14.x", and (null, 2, 3) gives "x".
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();

            builder.Append(Major?.ToString(CultureInfo.InvariantCulture) ?? "x");
            if (!Major.HasValue)
            {
                return builder.ToString();
            }

            builder.Append(".").Append(Minor?.ToString(CultureInfo.InvariantCulture) ?? "x");
            if (!Minor.HasValue)
            {
                return builder.ToString();
            }

            builder.Append(".").Append(Patch?.ToString(CultureInfo.InvariantCulture) ?? "x");

            return builder.ToString();
        }

        public bool Satisfies(SemVer range)
        {
            if (range is null)
            {
                return false;
            }

            // A null part in range accepts anything from that part on, even a null part here; e.g.
            // 1.14.3 satisfies 1.14.x and 1.x but not 1.13.x.
            return range.Major == null || (Major == range.Major && (range.Minor == null || (Minor == range.Minor && (range.Patch == null || Patch == range.Patch))));
        }

        /// <summary>
        /// Null or empty input returns the shared zero instance. A part that is not an integer
        /// becomes null, and for major or minor it ends parsing with later parts set to 0: "1.x.5"
        /// gives 1.x and "2" gives 2.0.0. Parts after the third are ignored.
        /// </summary>
        public static SemVer Parse(string semver)
        {
            if (string.IsNullOrEmpty(semver))
            {
                return zero;
            }

            var items = semver.Split(".");
            var major = items.Length == 0 ? 0 : !int.TryParse(items[0], out var value) ? (int?) null : value;
            if (major == null)
            {
                return new SemVer(null, 0, 0);
            }

            var minor = items.Length <= 1 ? 0 : !int.TryParse(items[1], out value) ? (int?) null : value;
            if (minor == null)
            {
                return new SemVer(major, null, 0);
            }

            var patch = items.Length <= 2 ? 0 : !int.TryParse(items[2], out value) ? (int?) null : value;

            return new SemVer(major, minor, patch);
        }

        public int CompareTo(SemVer other)
        {
            if (ReferenceEquals(other, this))
            {
                return 0;
            }

            if (other is null)
            {
                return 1;
            }

            // Nullable.Compare ranks null below every number, so 1.x sorts before 1.0.0.
            var majorComparison = Nullable.Compare(Major, other.Major);
            if (majorComparison != 0)
            {
                return majorComparison;
            }

            var minorComparison = Nullable.Compare(Minor, other.Minor);
            if (minorComparison != 0)
            {
                return minorComparison;
            }

            return Nullable.Compare(Patch, other.Patch);
        }
    }
}
