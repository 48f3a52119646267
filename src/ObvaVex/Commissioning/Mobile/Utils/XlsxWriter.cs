/*
 * Copies a jagged string grid into a DataTable named Sheet1 and saves it as an XLSX file with the
 * GDS.XLSX generator. Row 0 becomes the column names and the remaining rows become data.
 */
using System.Linq;
using GDS.XLSX;

namespace ObvaVex.Commissioning.Mobile.Utils
{
    public static class XlsxWriter
    {
        public static void WriteEntries( string filePath, string[][] values )
        {
            var dt = new System.Data.DataTable( "Sheet1" );

            // DataTable rejects duplicate column names, so the captions in row 0 must be distinct.
            values[0].ToList().ForEach( c => dt.Columns.Add( c, typeof(string) ) );

            for( int r = 1; r < values.Length; r ++)
            {
                dt.Rows.Add( values[r] );
            }

            XLSXGenerator xLSXGenerator = new XLSXGenerator();
            xLSXGenerator.SaveXLSX( dt, filePath );
        }
    }
}
