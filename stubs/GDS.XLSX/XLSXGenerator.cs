// Stand-in for GDS.XLSX.XLSXGenerator: saves a DataTable as an .xlsx workbook through ClosedXML.
using System.Data;
using ClosedXML.Excel;

namespace GDS.XLSX
{
    public class XLSXGenerator
    {
        /// <summary>
        /// Writes the table to one sheet named after it: the column names in row 1, then its rows.
        /// </summary>
        public void SaveXLSX(DataTable table, string path)
        {
            using (var workbook = new XLWorkbook())
            {
                workbook.Worksheets.Add(table);
                workbook.SaveAs(path);
            }
        }
    }
}
