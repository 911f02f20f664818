// Stand-in for the ERP's DI API (SAPbobsCOM): the line collections of DI objects (valid values,
// key elements, UDO child tables, find columns, document lines ...). As the callers use them: a
// collection starts with one blank line; the properties read and write the current line; Add()
// appends a blank line and makes it current; lines left blank are not written.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAPbobsCOM
{
    public abstract class DiLines
    {
        internal readonly List<Dictionary<string, object>> AllRows = new List<Dictionary<string, object>>();
        private int current;

        protected DiLines()
        {
            AllRows.Add(NewRow());
        }

        public int Count
        {
            get { return AllRows.Count; }
        }

        /// <summary>The lines that hold something (the ones that are written).</summary>
        internal IEnumerable<Dictionary<string, object>> Rows
        {
            get { return AllRows.Where(r => r.Count > 0); }
        }

        public void SetCurrentLine(int LineNum)
        {
            if (LineNum < 0 || LineNum >= AllRows.Count)
            {
                throw new System.Runtime.InteropServices.COMException("Line number out of range: " + LineNum, -2147024809);
            }
            current = LineNum;
        }

        public void Add()
        {
            AllRows.Add(NewRow());
            current = AllRows.Count - 1;
        }

        public void Delete()
        {
            if (current < AllRows.Count)
            {
                AllRows.RemoveAt(current);
            }
            if (current >= AllRows.Count && current > 0)
            {
                current = AllRows.Count - 1;
            }
        }

        internal int CurrentIndex
        {
            get { return current; }
        }

        internal Dictionary<string, object> CurrentRow(bool create)
        {
            if (current < AllRows.Count)
            {
                return AllRows[current];
            }
            if (!create)
            {
                return null;
            }
            AllRows.Add(NewRow());
            current = AllRows.Count - 1;
            return AllRows[current];
        }

        internal static Dictionary<string, object> NewRow()
        {
            return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        internal T Get<T>(string name, T empty = default(T))
        {
            return RowValues.Get(CurrentRow(false), name, empty);
        }

        internal void Set(string name, object value)
        {
            CurrentRow(true)[name] = value;
        }

        internal void Load(IEnumerable<Dictionary<string, object>> rows)
        {
            AllRows.Clear();
            AllRows.AddRange(rows);
            if (AllRows.Count == 0)
            {
                AllRows.Add(NewRow());
            }
            current = 0;
        }
    }
}
