/*
 * Converts between arrays of SystemAccessPermissionEnum values and an Int32 mask.
 */
using System;
using System.Linq;
using QuavoZa.Communication;

namespace QuavoZa.Communication
{
    public static class SystemAccessPermissionHelper
    {
        /// <summary>
        /// Duplicates are dropped before summing, and null counts as empty, giving 0. With
        /// single-bit values such as 1 and 4, the sum 5 equals their bitwise OR.
        /// </summary>
        public static Int32 ToMask(SystemAccessPermissionEnum[] permissions)
        {
            return (permissions ?? new SystemAccessPermissionEnum[] { }).Distinct().Sum(x => (Int32)x);
        }

        public static SystemAccessPermissionEnum[] GetAll()
        {
            return (SystemAccessPermissionEnum[])Enum.GetValues(typeof(SystemAccessPermissionEnum));
        }

        /// <summary>
        /// Returns every defined value that shares at least one bit with the mask, so a value of 0
        /// is never returned and a mask of 0 gives an empty array.
        /// </summary>
        public static SystemAccessPermissionEnum[] ToArray(Int32 mask)
        {
            return ((SystemAccessPermissionEnum[])Enum.GetValues(typeof(SystemAccessPermissionEnum)))
                .Where(x => (((Int32)(x) & mask) != 0)).ToArray();
        }
    }
}
