using System.Collections.Generic;

namespace ZALVETIA.Essentials.Dependency
{
    public class CachedProfileSampleKey_EqualityComparer : EqualityComparer<ProfileSampleKey>
    {
        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <returns>
        /// true if the specified objects are equal; otherwise, false.
        /// </returns>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        public override bool Equals(ProfileSampleKey x, ProfileSampleKey y)
        {
            // Keys match when they share both Method and Type, so one method profiled on two
            // component types gets two entries.
            return x.Method == y.Method && x.Type == y.Type;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <param name="obj"><see cref="T:System.Object"/> for which a hash code is to be returned.</param>
        /// <exception cref="T:System.ArgumentNullException">The type of <paramref name="obj"/> is a reference type and <paramref name="obj"/> is null.</exception>
        public override int GetHashCode(ProfileSampleKey obj)
        {
            // The XOR of the two hashes agrees with Equals. Method and Type must be non-null, or
            // this throws.
            return obj.Method.GetHashCode() ^ obj.Type.GetHashCode();
        }
    }
}
