/*
 * Static guard helpers that throw an exception of the caller's chosen type E when a condition
 * fails. Every check builds its exception through Throw, and the overloads without a message pass
 * an empty string.
 */
using System;

namespace QuavoZa.Communication.Net.Helpers
{
    public class Assert
    {
        /// <summary>
        /// Activator looks for a public constructor of E that takes one string; if E has none,
        /// Activator throws MissingMethodException instead of E.
        /// </summary>
        private static void Throw<E>(string message) where E : Exception
        {
            throw (E)Activator.CreateInstance(typeof(E), new object[] { message });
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
            Assert.IsTrue<E>(actual, "");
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
            Assert.IsFalse<E>(actual, "");
        }

        /// <summary>
        /// The check is strict: actual 5 with expected 5 throws.
        /// </summary>
        public static void GreaterThan<E>(int actual, int expected, string message) where E : Exception
        {
            if (actual <= expected) Throw<E>(message);
        }

        public static void GreaterThan<E>(int actual, int expected) where E : Exception
        {
            Assert.GreaterThan<E>(actual, expected, "");
        }

        public static void AreEqual<E>(object actual, object expected) where E : Exception
        {
            Assert.AreEqual<E>(actual, expected, "");
        }

        /// <summary>
        /// Calls Equals on actual, so a null actual throws NullReferenceException rather than E.
        /// </summary>
        public static void AreEqual<E>(object actual, object expected, string message) where E : Exception
        {
            if (!actual.Equals(expected)) Throw<E>(message);
        }

        public static void AreNotEqual<E>(object actual, object expected) where E : Exception
        {
            Assert.AreNotEqual<E>(actual, expected, "");
        }

        public static void AreNotEqual<E>(object actual, object expected, string message) where E : Exception
        {
            if (actual.Equals(expected)) Throw<E>(message);
        }

        /// <summary>
        /// The message delegate runs only when the check fails, so costly message text is built
        /// only then.
        /// </summary>
        public static void AreNotEqual<E>(object actual, object expected, Func<string> messageFunc) where E : Exception
        {
			if (actual.Equals(expected)) Throw<E>(messageFunc());
        }

        public static void IsNotNull(object actual)
        {
            Assert.IsNotNull(actual, "");
        }
        /// <summary>
        /// The text goes to ArgumentNullException's single-string constructor, which treats it as
        /// the parameter name.
        /// </summary>
        public static void IsNotNull(object actual, string message)
        {
            Assert.IsNotNull<ArgumentNullException>(actual, message);
        }
        public static void IsNotNull<E>(object actual) where E : Exception, new ()
        {
            Assert.IsNotNull<E>(actual, "");
        }
        public static void IsNotNull<E>(object actual, string message) where E : Exception
        {
            if (actual == null) Throw<E>(message);
        }
    }
}
