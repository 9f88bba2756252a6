// Stand-in for the CAD host's drawing database (Autodesk.AutoCAD.DatabaseServices): only what the
// plug-in calls. A drawing here is a plain UTF-8 text file: a line [KEY] opens a sub-dictionary of
// the named objects dictionary, and each following non-empty line is one entry name in it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1
    }

    public enum DwgVersion
    {
        Newest = 0
    }

    public class SecurityParameters
    {
    }

    /// <summary>Refers to one object of a drawing.</summary>
    public struct ObjectId
    {
        internal ObjectId(DBObject target)
        {
            Target = target;
        }

        internal DBObject Target { get; }
    }

    public class DBObject
    {
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }
        public ObjectId Value { get; }
    }

    /// <summary>Named entries in the order they were read; names compare exactly.</summary>
    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        private readonly List<DBDictionaryEntry> _entries = new List<DBDictionaryEntry>();

        public bool Contains(string entryName)
        {
            return _entries.Any(e => e.Key == entryName);
        }

        public ObjectId GetAt(string entryName)
        {
            return _entries[IndexOf(entryName)].Value;
        }

        public void SetName(string oldName, string newName)
        {
            if (Contains(newName)) throw new ArgumentException("Duplicate key " + newName, nameof(newName));
            var index = IndexOf(oldName);
            _entries[index] = new DBDictionaryEntry(newName, _entries[index].Value);
        }

        internal void Add(string entryName, DBObject value)
        {
            _entries.Add(new DBDictionaryEntry(entryName, new ObjectId(value)));
        }

        private int IndexOf(string entryName)
        {
            var index = _entries.FindIndex(e => e.Key == entryName);
            if (index < 0) throw new KeyNotFoundException(entryName);
            return index;
        }

        public IEnumerator<DBDictionaryEntry> GetEnumerator()
        {
            return _entries.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Database : IDisposable
    {
        private readonly DBDictionary _namedObjects = new DBDictionary();

        /// <summary>
        /// Both arguments are ignored: in AutoCAD, true for buildDefaultDrawing builds a default
        /// drawing with its standard tables, while here the named objects dictionary starts empty
        /// until ReadDwgFile fills it.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
        }

        public string Filename { get; private set; } = "";
        public ObjectId NamedObjectsDictionaryId => new ObjectId(_namedObjects);
        public TransactionManager TransactionManager => new TransactionManager();
        public SecurityParameters SecurityParameters => null;

        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password)
        {
            string[] lines;
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, fileSharing))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
                lines = reader.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);

            DBDictionary current = null;
            foreach (var line in lines)
            {
                if (line.Trim() == "") continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = new DBDictionary();
                    _namedObjects.Add(line.Substring(1, line.Length - 2), current);
                }
                else if (current != null) current.Add(line, new DBObject());
            }

            Filename = fileName;
        }

        /// <summary>The whole file is read into memory by ReadDwgFile already.</summary>
        public void CloseInput(bool closeFile)
        {
        }

        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, SecurityParameters security)
        {
            var text = new StringBuilder();
            foreach (var dictionary in _namedObjects)
            {
                text.Append('[').Append(dictionary.Key).Append("]\n");
                foreach (var entry in (DBDictionary)dictionary.Value.Target)
                    text.Append(entry.Key).Append('\n');
            }

            File.WriteAllText(fileName, text.ToString(), new UTF8Encoding(false));
        }

        public void Dispose()
        {
        }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction()
        {
            return new Transaction();
        }
    }

    /// <summary>Objects are changed in memory at once; SaveAs writes them.</summary>
    public class Transaction : IDisposable
    {
        /// <summary>
        /// The open mode is ignored: in AutoCAD, changing an object that was opened ForRead throws,
        /// while here any object can be changed whatever mode it was got with.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return id.Target;
        }

        public void Commit()
        {
        }

        /// <summary>
        /// In AutoCAD, disposing a transaction that was not committed undoes its changes; here
        /// Commit and Dispose do nothing, so nothing is ever undone.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
