/*
 * Typed wrapper over System.WeakReference with implicit conversions to and from T.
 */
using System;
using QuavoZa.Communication;

namespace QuavoZa.Communication
{
    public class WeakReference<T> : WeakReference where T : class
    {
        /// <summary>
        /// Null once the target has been collected.
        /// </summary>
        public T StrongTarget => Target as T;

        /// <summary>
        /// Passing false for trackResurrection makes the reference clear when the target is
        /// finalized.
        /// </summary>
        public WeakReference(T target) :
            base(target, false)
        { }

        /// <summary>
        /// A null reference throws NullReferenceException here, while a collected target yields
        /// null.
        /// </summary>
        public static implicit operator T(WeakReference<T> reference)
        {
            return reference.Target as T;
        }

        public static implicit operator WeakReference<T>(T target)
        {
            return new WeakReference<T>(target);
        }
    }
}
