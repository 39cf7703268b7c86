/*
 * Stand-in for the FileDb record store (EzTools, namespace FileDbNs): a test of one field against
 * a value, as DeleteRecords takes it.
 */
using System;

namespace FileDbNs
{
    public enum EqualityEnum
    {
        LessThanOrEqual
    }

    public sealed class FilterExpression
    {
        public FilterExpression(string fieldName, object searchVal, EqualityEnum equality)
        {
            FieldName = fieldName ?? throw new ArgumentNullException(nameof(fieldName));
            SearchVal = searchVal;
            Equality = equality;
        }

        internal string FieldName { get; }

        internal object SearchVal { get; }

        internal EqualityEnum Equality { get; }

        /// <summary>A null stored value never matches; a value of another type throws.</summary>
        internal bool Matches(object value)
        {
            if (value == null || SearchVal == null)
                return false;
            int order = ((IComparable)value).CompareTo(SearchVal);
            switch (Equality)
            {
                case EqualityEnum.LessThanOrEqual: return order <= 0;
                default: throw new NotSupportedException(Equality.ToString());
            }
        }
    }
}
