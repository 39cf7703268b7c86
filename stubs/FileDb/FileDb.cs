/*
 * Stand-in for the FileDb record store (EzTools, namespace FileDbNs): one table in one file, with
 * an optional primary key. The records live in memory while the file is open; Flush (and Clean,
 * Close, and every change when AutoFlush is set) writes the whole table back to the file, which
 * stays open and locked against other writers meanwhile. Open throws on a missing file and on one
 * that does not read back whole.
 *
 * File: the magic number and version, the fields (name, type, primary key, array), then the
 * records, each value a presence flag and, for an array, its length before its elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FileDbNs
{
    public sealed class FileDb
    {
        private const int Magic = 0x62644647; // "GFdb"
        private const int Version = 1;

        private readonly object sync = new object();
        private FileStream stream;
        private bool readOnly;
        private bool dirty;
        private Field[] fields;
        private int keyField = -1;
        private List<object[]> rows;
        private Dictionary<object, object[]> index;

        /// <summary>When set, every change is written to the file at once.</summary>
        public bool AutoFlush { get; set; }

        /// <summary>
        /// Deletions past this many, not yet cleaned, make the store Clean itself; a negative value
        /// never does.
        /// </summary>
        public int AutoCleanThreshold { get; set; } = -1;

        public bool IsOpen => stream != null;

        public int NumRecords
        {
            get { lock (sync) { CheckOpen(); return rows.Count; } }
        }

        /// <summary>Records deleted since the file was opened or last cleaned.</summary>
        public int NumDeleted { get; private set; }

        public void Open(string dbFileName, bool readOnly)
        {
            lock (sync)
            {
                if (IsOpen)
                    throw new InvalidOperationException("The database is already open.");
                var file = new FileStream(dbFileName, FileMode.Open,
                    readOnly ? FileAccess.Read : FileAccess.ReadWrite, readOnly ? FileShare.Read : FileShare.None);
                try
                {
                    Read(file);
                    BuildIndex();
                }
                catch (Exception ex)
                {
                    file.Dispose();
                    fields = null;
                    rows = null;
                    index = null;
                    if (ex is IOException || ex is InvalidDataException)
                        throw;
                    throw new InvalidDataException("Not a readable database file: " + dbFileName, ex);
                }
                stream = file;
                this.readOnly = readOnly;
                dirty = false;
                NumDeleted = 0;
            }
        }

        /// <summary>Creates (or overwrites) the file with no records and leaves it open.</summary>
        public void Create(string dbFileName, params Field[] fields)
        {
            lock (sync)
            {
                if (IsOpen)
                    throw new InvalidOperationException("The database is already open.");
                if (fields == null || fields.Length == 0)
                    throw new ArgumentException("A database needs at least one field.", nameof(fields));
                if (fields.Select(f => f.Name).Distinct().Count() != fields.Length)
                    throw new ArgumentException("Field names must differ.", nameof(fields));
                if (fields.Count(f => f.IsPrimaryKey) > 1 || fields.Any(f => f.IsPrimaryKey && f.IsArray))
                    throw new ArgumentException("At most one primary key, and not an array.", nameof(fields));

                stream = new FileStream(dbFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                this.fields = fields.Select(f => new Field(f.Name, f.DataType) { IsPrimaryKey = f.IsPrimaryKey, IsArray = f.IsArray }).ToArray();
                keyField = Array.FindIndex(this.fields, f => f.IsPrimaryKey);
                rows = new List<object[]>();
                index = new Dictionary<object, object[]>();
                readOnly = false;
                NumDeleted = 0;
                Write();
            }
        }

        /// <summary>Writes any pending changes, then releases the file.</summary>
        public void Close()
        {
            lock (sync)
            {
                if (!IsOpen)
                    return;
                try
                {
                    if (dirty && !readOnly)
                        Write();
                }
                finally
                {
                    stream.Dispose();
                    stream = null;
                    fields = null;
                    rows = null;
                    index = null;
                }
            }
        }

        public void Flush()
        {
            lock (sync)
            {
                CheckOpen();
                if (dirty && !readOnly)
                    Write();
            }
        }

        /// <summary>
        /// Reclaims the space of deleted records: the file is written out with the live records
        /// only, and NumDeleted starts again from zero.
        /// </summary>
        public void Clean()
        {
            lock (sync)
            {
                CheckWritable();
                Write();
                NumDeleted = 0;
            }
        }

        /// <summary>Rebuilds the primary-key index from the records; throws on a repeated key.</summary>
        public void Reindex()
        {
            lock (sync)
            {
                CheckOpen();
                BuildIndex();
            }
        }

        /// <summary>
        /// Returns the record with this primary key, its values in the order of fieldList (all
        /// fields for null), followed by its ordinal position when includeIndex is set; null if
        /// there is none.
        /// </summary>
        public Record GetRecordByKey(object key, string[] fieldList, bool includeIndex)
        {
            lock (sync)
            {
                CheckKeyed();
                if (key == null || !index.TryGetValue(key, out object[] row))
                    return null;
                int[] columns = fieldList == null ? Enumerable.Range(0, fields.Length).ToArray() : fieldList.Select(FieldIndex).ToArray();
                var values = columns.Select(c => row[c]).ToList();
                if (includeIndex)
                    values.Add(rows.IndexOf(row));
                return new Record(values.ToArray());
            }
        }

        /// <summary>Adds a record and returns its ordinal position.</summary>
        public int AddRecord(FieldValues values)
        {
            lock (sync)
            {
                CheckWritable();
                var row = new object[fields.Length];
                SetValues(row, values);
                if (keyField >= 0)
                {
                    object key = row[keyField] ?? throw new ArgumentException("The primary key has no value.");
                    if (index.ContainsKey(key))
                        throw new ArgumentException("A record with this primary key exists: " + key);
                    index.Add(key, row);
                }
                rows.Add(row);
                Changed();
                return rows.Count - 1;
            }
        }

        /// <summary>
        /// Sets the given fields of the record with this primary key, which must not change; returns
        /// the number of records updated (0 or 1).
        /// </summary>
        public int UpdateRecordByKey(object key, FieldValues values)
        {
            lock (sync)
            {
                CheckWritable();
                CheckKeyed();
                if (key == null || !index.TryGetValue(key, out object[] row))
                    return 0;
                var updated = (object[])row.Clone();
                SetValues(updated, values);
                if (!Equals(updated[keyField], key))
                    throw new ArgumentException("UpdateRecordByKey cannot change the primary key.");
                Array.Copy(updated, row, row.Length);
                Changed();
                return 1;
            }
        }

        public bool DeleteRecordByKey(object key)
        {
            lock (sync)
            {
                CheckWritable();
                CheckKeyed();
                if (key == null || !index.TryGetValue(key, out object[] row))
                    return false;
                index.Remove(key);
                rows.Remove(row);
                Deleted(1);
                return true;
            }
        }

        /// <summary>Deletes every record whose field passes the filter; returns how many.</summary>
        public int DeleteRecords(FilterExpression filter)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));
            lock (sync)
            {
                CheckWritable();
                int column = FieldIndex(filter.FieldName);
                var doomed = new HashSet<object[]>(rows.Where(r => filter.Matches(r[column])));
                rows.RemoveAll(doomed.Contains);
                if (keyField >= 0)
                    foreach (object[] row in doomed)
                        index.Remove(row[keyField]);
                if (doomed.Count > 0)
                    Deleted(doomed.Count);
                return doomed.Count;
            }
        }

        private void Deleted(int count)
        {
            NumDeleted += count;
            Changed();
            if (AutoCleanThreshold >= 0 && NumDeleted > AutoCleanThreshold)
                Clean();
        }

        private void Changed()
        {
            dirty = true;
            if (AutoFlush)
                Write();
        }

        private void SetValues(object[] row, FieldValues values)
        {
            if (values == null)
                throw new ArgumentNullException(nameof(values));
            foreach (KeyValuePair<string, object> pair in values)
            {
                int column = FieldIndex(pair.Key);
                if (pair.Value != null && !fields[column].ValueType.IsInstanceOfType(pair.Value))
                    throw new ArgumentException("Field " + pair.Key + " takes " + fields[column].ValueType.Name + ", not " + pair.Value.GetType().Name + ".");
                row[column] = pair.Value;
            }
        }

        private int FieldIndex(string name)
        {
            int column = Array.FindIndex(fields, f => f.Name == name);
            if (column < 0)
                throw new ArgumentException("No such field: " + name);
            return column;
        }

        private void BuildIndex()
        {
            var rebuilt = new Dictionary<object, object[]>();
            if (keyField >= 0)
            {
                foreach (object[] row in rows)
                {
                    if (row[keyField] == null || rebuilt.ContainsKey(row[keyField]))
                        throw new InvalidDataException("A record has a missing or repeated primary key.");
                    rebuilt.Add(row[keyField], row);
                }
            }
            index = rebuilt;
        }

        private void CheckOpen()
        {
            if (!IsOpen)
                throw new InvalidOperationException("The database is not open.");
        }

        private void CheckWritable()
        {
            CheckOpen();
            if (readOnly)
                throw new InvalidOperationException("The database is open read-only.");
        }

        private void CheckKeyed()
        {
            CheckOpen();
            if (keyField < 0)
                throw new InvalidOperationException("The database has no primary key.");
        }

        private void Read(FileStream file)
        {
            var reader = new BinaryReader(file);
            if (reader.ReadInt32() != Magic || reader.ReadInt32() != Version)
                throw new InvalidDataException("Not a database file of this kind.");
            int fieldCount = reader.ReadInt32();
            if (fieldCount <= 0 || fieldCount > 1024)
                throw new InvalidDataException("Bad field count.");
            fields = new Field[fieldCount];
            for (int i = 0; i < fieldCount; i++)
            {
                string name = reader.ReadString();
                var type = (DataTypeEnum)reader.ReadByte();
                if (!Enum.IsDefined(typeof(DataTypeEnum), type))
                    throw new InvalidDataException("Bad field type.");
                fields[i] = new Field(name, type) { IsPrimaryKey = reader.ReadBoolean(), IsArray = reader.ReadBoolean() };
            }
            keyField = Array.FindIndex(fields, f => f.IsPrimaryKey);
            int count = reader.ReadInt32();
            if (count < 0)
                throw new InvalidDataException("Bad record count.");
            rows = new List<object[]>();
            for (int r = 0; r < count; r++)
            {
                var row = new object[fieldCount];
                for (int c = 0; c < fieldCount; c++)
                    row[c] = reader.ReadBoolean() ? ReadValue(reader, fields[c]) : null;
                rows.Add(row);
            }
            if (file.Position != file.Length)
                throw new InvalidDataException("Unexpected data after the last record.");
        }

        private static object ReadValue(BinaryReader reader, Field field)
        {
            if (!field.IsArray)
                return ReadElement(reader, field.DataType);
            int length = reader.ReadInt32();
            if (length < 0 || length > reader.BaseStream.Length - reader.BaseStream.Position)
                throw new InvalidDataException("Bad array length.");
            if (field.DataType == DataTypeEnum.Byte)
                return reader.ReadBytes(length);
            Array array = Array.CreateInstance(field.ValueType.GetElementType(), length);
            for (int i = 0; i < length; i++)
                array.SetValue(ReadElement(reader, field.DataType), i);
            return array;
        }

        private static object ReadElement(BinaryReader reader, DataTypeEnum type)
        {
            switch (type)
            {
                case DataTypeEnum.String: return reader.ReadString();
                case DataTypeEnum.Byte: return reader.ReadByte();
                default: return DateTime.FromBinary(reader.ReadInt64());
            }
        }

        /// <summary>
        /// Each write replaces the whole file with the live records only, so deleted records never
        /// stay on disk. Clean therefore differs from Flush only in writing even when nothing
        /// changed and in resetting NumDeleted; the real FileDb marks deleted records in the file,
        /// and only Clean compacts them.
        /// </summary>
        private void Write()
        {
            var buffer = new MemoryStream();
            var writer = new BinaryWriter(buffer);
            writer.Write(Magic);
            writer.Write(Version);
            writer.Write(fields.Length);
            foreach (Field field in fields)
            {
                writer.Write(field.Name);
                writer.Write((byte)field.DataType);
                writer.Write(field.IsPrimaryKey);
                writer.Write(field.IsArray);
            }
            writer.Write(rows.Count);
            foreach (object[] row in rows)
            {
                for (int c = 0; c < fields.Length; c++)
                {
                    writer.Write(row[c] != null);
                    if (row[c] == null)
                        continue;
                    if (!fields[c].IsArray)
                    {
                        WriteElement(writer, row[c]);
                        continue;
                    }
                    var array = (Array)row[c];
                    writer.Write(array.Length);
                    foreach (object element in array)
                        WriteElement(writer, element);
                }
            }
            writer.Flush();

            stream.Position = 0;
            buffer.WriteTo(stream);
            stream.SetLength(buffer.Length);
            stream.Flush(true);
            dirty = false;
        }

        private static void WriteElement(BinaryWriter writer, object value)
        {
            switch (value)
            {
                case string s: writer.Write(s); break;
                case byte b: writer.Write(b); break;
                case DateTime d: writer.Write(d.ToBinary()); break;
                default: throw new InvalidOperationException("Cannot store " + (value?.GetType().Name ?? "null") + ".");
            }
        }
    }
}
