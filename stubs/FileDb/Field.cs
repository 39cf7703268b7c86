/*
 * Stand-in for the FileDb record store (EzTools, namespace FileDbNs): a field of the schema, and
 * the field types that the tile caches use.
 */
using System;

namespace FileDbNs
{
    public enum DataTypeEnum
    {
        String,
        Byte,
        DateTime
    }

    public sealed class Field
    {
        public Field(string name, DataTypeEnum type)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("A field needs a name.", nameof(name));
            Name = name;
            DataType = type;
        }

        internal string Name { get; }

        internal DataTypeEnum DataType { get; }

        public bool IsPrimaryKey { get; set; }

        public bool IsArray { get; set; }

        /// <summary>The CLR type a value of this field must have.</summary>
        internal Type ValueType
        {
            get
            {
                Type element = DataType == DataTypeEnum.String ? typeof(string)
                    : DataType == DataTypeEnum.Byte ? typeof(byte) : typeof(DateTime);
                return IsArray ? element.MakeArrayType() : element;
            }
        }
    }
}
