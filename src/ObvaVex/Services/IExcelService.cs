/*
 * Declares a disposable spreadsheet service. It loads a workbook, creates, lists or selects
 * sheets, and reads and writes cells and rows by number. It also fits column widths, bolds rows
 * and saves to a file.
 */
using System;

namespace ObvaVex.Services
{
    public interface IExcelService : IDisposable
    {
        void Load(string filename);

        bool CreateSheet(string name);

        String[] GetSheets();

        bool SelectSheet(string name);

        Object GetCell(int row, int col);

        bool SetCell(int row, int col, Object val);

        Int32 GetNrCellFilled(int row); 

        Object[] GetRow(int row, int nrCols);

        bool AddRow(int row, Object[] items);

        void AutoFit(int colStart, int colEnd);

        void AutoFit(int col);

        void BoldRow(int row, bool bold = true);

        bool Save(String filename = null);
    }
}
