/*
 * Plain stand-in for the ADODB interop (ActiveX Data Objects) as the desktop search plugin uses it
 * against the Windows Search provider: a connection opened with the query helper's connection
 * string runs the helper's SQL (FileIndex.cs) over the files of the folder it names, and gives a
 * forward-only recordset whose fields are the selected columns and whose "Results Found" property
 * is the number of rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Runtime.InteropServices;

namespace ADODB
{
    public enum CommandTypeEnum
    {
        adCmdText = 1,
    }

    public interface Connection
    {
    }

    public class ConnectionClass : Connection
    {
        private string folder;

        public void Open(string ConnectionString, string UserID, string Password, int Options)
        {
            var builder = new DbConnectionStringBuilder();
            builder.ConnectionString = ConnectionString;
            object source;
            if (!builder.TryGetValue("Data Source", out source) || !Directory.Exists((string)source))
            {
                throw new COMException("Provider cannot be found. It may not be properly installed.");
            }
            folder = (string)source;
        }

        public Recordset Execute(string CommandText, out object RecordsAffected, int Options)
        {
            if (folder == null)
            {
                throw new COMException("Operation is not allowed when the object is closed.");
            }
            RecordsAffected = -1;
            return new Recordset(FileIndex.Query(folder, CommandText));
        }

        public void Close()
        {
            folder = null;
        }
    }

    public class Recordset
    {
        private readonly List<object[]> rows;
        private int position;

        internal Recordset(List<object[]> rows)
        {
            this.rows = rows;
            Properties = new Properties(new Property("Results Found", rows.Count));
        }

        public bool EOF
        {
            get { return position >= rows.Count; }
        }

        public void MoveNext()
        {
            if (EOF)
            {
                throw new COMException("Either BOF or EOF is True, or the current record has been deleted.");
            }
            position++;
        }

        public Fields Fields
        {
            get { return new Fields(EOF ? null : rows[position]); }
        }

        public Properties Properties { get; private set; }
    }

    public class Fields
    {
        private readonly object[] row;

        internal Fields(object[] row)
        {
            this.row = row;
        }

        public Field this[object Index]
        {
            get
            {
                if (row == null)
                {
                    throw new COMException("Either BOF or EOF is True, or the current record has been deleted.");
                }
                // Only an integer ordinal works here: a column name, which ADO's Fields collection
                // also accepts, fails the (int) cast with an InvalidCastException.
                return new Field(row[(int)Index]);
            }
        }
    }

    public class Field
    {
        internal Field(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public class Properties
    {
        private readonly Property[] properties;

        internal Properties(params Property[] properties)
        {
            this.properties = properties;
        }

        public Property this[object Index]
        {
            get
            {
                if (Index is int)
                {
                    return properties[(int)Index];
                }
                foreach (Property p in properties)
                {
                    if (p.Name == (string)Index)
                    {
                        return p;
                    }
                }
                throw new COMException("Item cannot be found in the collection corresponding to the requested name or ordinal.");
            }
        }

        public int Count
        {
            get { return properties.Length; }
        }
    }

    public class Property
    {
        internal Property(string name, object value)
        {
            Name = name;
            Value = value;
            // Type holds the .NET type name, e.g. "Int32" for Results Found, where ADO gives a
            // DataTypeEnum value.
            Type = value.GetType().Name;
        }

        public string Name { get; private set; }

        public object Type { get; private set; }

        public object Value { get; private set; }
    }
}
