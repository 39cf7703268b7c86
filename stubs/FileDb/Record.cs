/*
 * Stand-in for the FileDb record store (EzTools, namespace FileDbNs): a record read back, whose
 * values follow the requested field list, and the field values given to AddRecord and
 * UpdateRecordByKey.
 */
using System.Collections.Generic;

namespace FileDbNs
{
    public sealed class Record
    {
        private readonly object[] values;

        internal Record(object[] values)
        {
            this.values = values;
        }

        public object this[int index] => values[index];
    }

    /// <summary>Values by field name; a field left out is stored as null.</summary>
    public sealed class FieldValues : Dictionary<string, object>
    {
        public FieldValues()
        {
        }

        public FieldValues(int capacity) : base(capacity)
        {
        }
    }
}
