/*
 * Builds a string grid from timestamp groups and writes it out through XlsxWriter. Row 0 holds
 * captions: a blank corner cell, then each variable name, with its description appended when one
 * exists. Each later row holds one timestamp and that group's converted values. The columns come
 * from the first group, so every group must list the same variables in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using ObvaVex.Commissioning.Mobile.Services;
using GDS.XLSX;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.Mobile.Utils
{
    public class ExcelUtils
    {
        public static void WriteTwoWayTable( string filePath, List<LogsForTimestamp> timestampGroupings, Dictionary<string, string> descriptions )
        {
            if( string.IsNullOrWhiteSpace( filePath ) || timestampGroupings == null || timestampGroupings.Count == 0 )
            {
                throw new System.ArgumentException();
            }

            // Only the first group defines the columns. For example, 3 groups of 2 logs give a
            // grid of 4 rows by 3 columns.
            var logsPerVar = timestampGroupings.First().AssociatedLogs;
            int rowsCount = timestampGroupings.Count + 1;
            int colsCount = logsPerVar.Count + 1;
            string[][] values = new string[rowsCount][] ;
            for( int i = 0; i < values.Length; i++ )
            {
                values[i] = new string[colsCount];
            }
            
            // Create captions row
            int col = 1;
            // The first group fills the caption row and data row 1 in the same pass.
            logsPerVar.ForEach( log =>
            {
                values[0][0] = " ";
                // descriptions must not be null. A missing or blank description leaves just the
                // variable name.
                values[0][col] = log.VarName + ( descriptions.ContainsKey( log.VarName ) && !string.IsNullOrWhiteSpace( descriptions[log.VarName] ) ? " - " + descriptions[log.VarName] : null );
                values[1][0] = log.TimeStampString;
                values[1][col] = log.ConvertedTextValue;
                col++;
            } );
            
            // Create each data row (first two rows are skipped since we have captions and first row of data)
            int row = 2;
            timestampGroupings.Skip( 1 ).ForEach( group =>
            {
                // col is shared with the caption pass and is reset for each row.
                col = 0;
                values[row][col++] = group.TimestampString;
                // A group with more logs than the first would index past the end of its row.
                group.AssociatedLogs.ForEach( log => values[row][col++] = log.ConvertedTextValue );

                row++;
            } );

            XlsxWriter.WriteEntries( filePath, values );
        }
    }
}
