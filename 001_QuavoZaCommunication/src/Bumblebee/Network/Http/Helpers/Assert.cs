/*
 * Provides guard checks that throw an exception of a caller-chosen type, with a given message,
 * when a condition fails, and do nothing otherwise. Every check goes through Throw, and the
 * overloads without a message pass an empty string.
 */
using System;

namespace QuavoZa.Communication.Bumblebee.Network.Http.Helpers
{
    public class Assert
    {
        /// <summary>
        /// Creates E through its constructor that takes one string. A type E without such a public
        /// constructor makes Activator.CreateInstance throw MissingMethodException instead.
        /// </summary>
        private static void Throw<E>(string message) where E : Exception
        {
            throw (E)Activator.CreateInstance(typeof(E), message);
        }

        public static void IsTrue<E>(bool actual, string message) where E : Exception
        {
            if (!actual)
            {
                Throw<E>(message);
            }
        }

        public static void IsTrue<E>(bool actual) where E : Exception
        {
            IsTrue<E>(actual, "");
        }

        public static void IsFalse<E>(bool actual, string message) where E : Exception
        {
            if (actual)
            {
                Throw<E>(message);
            }
        }

        public static void IsFalse<E>(bool actual) where E : Exception
        {
            IsFalse<E>(actual, "");
        }

        /// <summary>
        /// The comparison is strict: GreaterThan(5, 5) throws, while GreaterThan(6, 5) passes.
        /// </summary>
        public static void GreaterThan<E>(int actual, int expected, string message) where E : Exception
        {
            if (actual <= expected)
            {
                Throw<E>(message);
            }
        }

        public static void GreaterThan<E>(int actual, int expected) where E : Exception
        {
            GreaterThan<E>(actual, expected, "");
        }

        public static void AreEqual<E>(object actual, object expected) where E : Exception
        {
            AreEqual<E>(actual, expected, "");
        }

        /// <summary>
        /// Calls Equals on actual, so actual must not be null. Boxed values compare by value, so
        /// AreEqual(3, 3) passes.
        /// </summary>
        public static void AreEqual<E>(object actual, object expected, string message) where E : Exception
        {
            if (!actual.Equals(expected))
            {
                Throw<E>(message);
            }
        }

        public static void AreNotEqual<E>(object actual, object expected) where E : Exception
        {
            AreNotEqual<E>(actual, expected, "");
        }

        public static void AreNotEqual<E>(object actual, object expected, string message) where E : Exception
        {
            if (actual.Equals(expected))
            {
                Throw<E>(message);
            }
        }

        /// <summary>
        /// The message is built only when the check fails, so an expensive message costs nothing on
        /// success.
        /// </summary>
        public static void AreNotEqual<E>(object actual, object expected, Func<string> messageFunc) where E : Exception
        {
            if (actual.Equals(expected))
            {
                Throw<E>(messageFunc.Invoke());
            }
        }

        public static void IsNotNull(object actual)
        {
            IsNotNull(actual, "");
        }

        /// <summary>
        /// Uses ArgumentNullException as the default exception type.
        /// </summary>
        public static void IsNotNull(object actual, string message)
        {
            IsNotNull<ArgumentNullException>(actual, message);
        }

        public static void IsNotNull<E>(object actual) where E : Exception, new()
        {
            IsNotNull<E>(actual, "");
        }

        public static void IsNotNull<E>(object actual, string message) where E : Exception
        {
            if (actual == null)
            {
                Throw<E>(message);
            }
        }
    }
}
