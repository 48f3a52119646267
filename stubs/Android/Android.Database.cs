// Part of the Android host stand-in: Android.Database types that the Android part uses.
using System;
using System.Collections.Generic;

namespace Android.Database
{
    public interface ICursor
    {
        int GetColumnIndex(string columnName);

        int GetColumnIndexOrThrow(string columnName);

        bool MoveToFirst();

        string GetString(int columnIndex);

        void Close();
    }

    /// <summary>
    /// A cursor over rows held in memory
    /// </summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] columns;
        private readonly List<object[]> rows = new List<object[]>();
        private int position = -1;

        public MatrixCursor(string[] columnNames)
        {
            columns = columnNames;
        }

        public void AddRow(object[] columnValues)
        {
            rows.Add(columnValues);
        }

        public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);

        public int GetColumnIndexOrThrow(string columnName)
        {
            int index = GetColumnIndex(columnName);
            if (index < 0)
                throw new ArgumentException($"column '{columnName}' does not exist");
            return index;
        }

        public bool MoveToFirst()
        {
            position = 0;
            return rows.Count > 0;
        }

        public string GetString(int columnIndex) => rows[position][columnIndex]?.ToString();

        public void Close()
        {
        }
    }
}
