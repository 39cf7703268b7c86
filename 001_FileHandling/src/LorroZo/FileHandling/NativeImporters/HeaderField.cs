using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// One field of an rsd structure, by its id (its index in the array that holds it): a value handed to the
    /// callback, a structure of sub-fields, or an array of such structures whose element count goes to the callback.
    /// </summary>
    internal sealed class HeaderField
    {
        private readonly Delegate _callback;

        public HeaderField(string name, FieldKind kind, Delegate callback) : this(name, kind, null, callback)
        {
        }

        public HeaderField(string name, FieldKind kind, HeaderField[] fields) : this(name, kind, fields, null)
        {
        }

        public HeaderField(string name, FieldKind kind, HeaderField[] fields, Delegate callback)
        {
            Name = name;
            Kind = kind;
            Fields = fields;
            _callback = callback;
        }

        public string Name { get; }

        public FieldKind Kind { get; }

        public HeaderField[] Fields { get; }

        /// <summary>
        /// Hands the value to the callback, whose type takes one long; what the callback throws is thrown on.
        /// </summary>
        public void invoke(long value)
        {
            try
            {
                _callback?.DynamicInvoke(value);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
