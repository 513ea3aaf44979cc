/*
 * Deep equality used by AdoHelper.Equals for cell values. It handles nulls, arrays compared
 * element by element (nested arrays recursively through UltraComparer), and double against
 * decimal. DataTables are handed back to AdoHelper.Equals, and other serializable reference types
 * are compared by their BinaryFormatter bytes. The order of the type tests decides which rule an
 * object gets. A null-tolerant substring test sits alongside.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace QuavoZa.Communication
{
    public static class CompareUltra
    {
        public static bool Contains(string text, string textToFind, bool ignoreCase)
        {
            // If either argument is null the result is false, not an exception.
            if ((text == null) || (textToFind == null))
            {
                return false;
            }

            if (ignoreCase)
            {
                // The case-insensitive search follows the current culture, while the
                // case-sensitive path is an ordinal string.Contains.
                return (text.IndexOf(textToFind, StringComparison.CurrentCultureIgnoreCase) != -1);
            }
            else
            {
                return text.Contains(textToFind);
            }
        }

        public static bool Equals(object obj1, object obj2)
        {
            if ((obj1 == null) && (obj2 == null))
            {
                return true;
            }
            else if (obj1 == null)
            {
                return false;
            }
            else if (obj2 == null)
            {
                return false;
            }

            else if ((obj1 is byte[]) && (obj2 is byte[])) // ez csak azért, hogy gyorsabb legyen
            {
                return ((byte[])obj1).SequenceEqual((byte[])obj2);
            }
            else if ((obj1 is Array) && (obj2 is Array))
            {
                Array a1 = (Array)obj1;
                Array a2 = (Array)obj2;
                // Elements are enumerated flat, so array shape is not compared: a 2x3 and a 3x2
                // array holding the same elements in the same order are equal. DataTables inside
                // arrays go through object.Equals here, not AdoHelper.Equals.
                return a1.Cast<object>().SequenceEqual(a2.Cast<object>(), new UltraComparer());
            }
            else if (obj1.GetType() != obj2.GetType())
            {
                // Among mismatched types only double against decimal is reconciled: 0.5 and 0.5m
                // are equal, while int 1 and long 1 are not. Converting a NaN or infinite double
                // to decimal throws OverflowException.
                if ((obj1 is double) || (obj1 is decimal))
                {
                    if ((obj2 is double) || (obj2 is decimal))
                    {
                        return Convert.ToDecimal(obj1) == Convert.ToDecimal(obj2);
                    }
                }

                return false;
            }

            else if(obj1 is DataTable)
            {
                // The types matched in the step above, so the second cast cannot fail.
                return AdoHelper.Equals((DataTable)obj1, (DataTable)obj2);
            }

            else if(obj1.GetType().IsValueType && obj2.GetType().IsValueType)
            {
                return obj1.Equals(obj2);
            }

            else if (obj1 is System.Drawing.Image)
            {
                // This test comes before the serializable branch, so images are never serialized
                // for comparison.
                return obj1.Equals(obj2);
            }

            else if (obj1.GetType().IsSerializable && obj2.GetType().IsSerializable)
            {
                // Equal here means byte-identical serialized graphs. A graph that holds a
                // non-serializable member makes Serialize throw.
                System.Runtime.Serialization.IFormatter formatter = new BinaryFormatter();

                byte[] b1;
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    formatter.Serialize(stream, obj1);
                    b1 = stream.ToArray();
                }

                byte[] b2;
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    formatter.Serialize(stream, obj2);
                    b2 = stream.ToArray();
                }

                if (b1.Length == b2.Length)
                {
                    for (int i = 0; i < b1.Length; i++)
                    {
                        if (b1[i] != b2[i])
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }

            else
            {
                return obj1.Equals(obj2);
            }
        }
    }

    class UltraComparer : IEqualityComparer<object>
    {
        /// <summary>
        /// Recurses into nested arrays. Any other pair, including an array against a non-array,
        /// falls through to object.Equals.
        /// </summary>
        bool IEqualityComparer<object>.Equals(object x, object y)
        {
            if (x is Array)
            {
                Array a1 = (Array)x;
                if (y is Array)
                {
                    Array a2 = (Array)y;
                    return a1.Cast<object>().SequenceEqual(a2.Cast<object>(), new UltraComparer());
                }
            }

            return object.Equals(x, y);
        }

        int IEqualityComparer<object>.GetHashCode(object obj)
        {
            // SequenceEqual calls only Equals, so this hash plays no part in the comparisons
            // above.
            return obj.GetHashCode();
        }
    }

}
