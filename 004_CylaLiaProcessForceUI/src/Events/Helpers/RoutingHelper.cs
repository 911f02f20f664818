/*
 * Copies the property conditions of one routing operation from a DBDataSource into a DataTable for
 * editing, then writes the edited conditions back. FillOperationPropertiesDataTable picks the
 * source rows that match a routing code and an operation code and copies each one into a new table
 * row, adding the property name it looks up. SaveOperationPropertiesToDataSource matches each
 * table row back to a source row by routing code, operation code and property code.
 */
using PostSharp.Aspects.Advices;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    partial class RoutingHelper
    {
        /// <summary>
        /// Wypelnia data table danymi o wlasciwosciach danej Rtg Opr
        /// </summary>
        /// <param name="routingCode">Kod CW</param>
        /// <param name="routingOperationCode">Linia CW</param>
        /// <param name="fromDbDataSource">Operations matrix</param>
        /// <param name="toDataTable">DataTable z danymi</param>
        public static void FillOperationPropertiesDataTable(string routingCode, int routingOperationCode, SAPbouiCOM.DBDataSource fromDbDataSource, SAPbouiCOM.DataTable toDataTable)
        {
            // The last source row is written before any check, so the source must hold at least
            // one row.
            try
            {
                // Values are written from row 0 upward while Rows.Add appends, so the table is
                // expected to start empty.
                int newDataTableRow = 0;

                //nowy wiersz pusty na ostatni wiersz
                fromDbDataSource.SetValue("U_RtgCode", fromDbDataSource.Size - 1, routingCode);
                fromDbDataSource.SetValue("U_RtgOprCode", fromDbDataSource.Size - 1, routingOperationCode.ToString());
                // Stamping the last row with this operation's keys makes the loop below match it,
                // so the table always ends with one entry for that row.
                fromDbDataSource.SetValue("U_PrpConType", fromDbDataSource.Size - 1, "EQ");

                for (int i = 0; i < fromDbDataSource.Size; i++)
                {
                    // Codes are padded in the source, so they are trimmed before comparing; the
                    // trimmed values are also what Save compares against.
                    string rtgCodeInDbDataSource = fromDbDataSource.GetValue("U_RtgCode", i).TrimEnd();

                    if (Convert.ToInt32(fromDbDataSource.GetValue("U_RtgOprCode", i)) == routingOperationCode && rtgCodeInDbDataSource == routingCode)
                    {
                        //nowy wiersz do kolekcji
                        toDataTable.Rows.Add();

                        //dodac kod cw
                        toDataTable.SetValue("U_RtgCode", newDataTableRow, fromDbDataSource.GetValue("U_RtgCode", i).TrimEnd());
                        //dodac numer linii
                        toDataTable.SetValue("U_RtgOprCode", newDataTableRow, Convert.ToInt32(fromDbDataSource.GetValue("U_RtgOprCode", i)));

                        //dodac kod wlasciwosci
                        string prpCode = fromDbDataSource.GetValue("U_PrpCode", i).TrimEnd();

                        // The code is stored trimmed so that Save's untrimmed table value still
                        // equals the trimmed source value.
                        toDataTable.SetValue("U_PrpCode", newDataTableRow, prpCode);

                        //dodac nazwe wlasciwosci
                        toDataTable.SetValue("prpNamCol", newDataTableRow, GetOperationPropertyName(prpCode));

                        //dodac typ warunku
                        toDataTable.SetValue("conTypCol", newDataTableRow, fromDbDataSource.GetValue("U_PrpConType", i).TrimEnd());
                        //dodac jm
                        toDataTable.SetValue("conUoMCol", newDataTableRow, fromDbDataSource.GetValue("U_UnitOfMeasure", i).TrimEnd());
                        //dodac wartosc warunku
                        toDataTable.SetValue("conValCol", newDataTableRow, Convert.ToDouble(fromDbDataSource.GetValue("U_PrpConValue", i), System.Globalization.CultureInfo.InvariantCulture));
                        //dodac wartosc warunku do
                        toDataTable.SetValue("conVToCol", newDataTableRow, Convert.ToDouble(fromDbDataSource.GetValue("U_PrpConValueTo", i), System.Globalization.CultureInfo.InvariantCulture));

                        // The table row index advances only on a match, so for example matches at
                        // source rows 2 and 5 fill table rows 0 and 1.
                        newDataTableRow++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows unchanged with its original stack trace, after which the finally block
                // resets the stamped row.
                throw;
            }
            finally
            {
                //nowy wiersz dodany do oryginalu dlatego trzeba go usunac
                fromDbDataSource.SetValue("U_RtgOprCode", fromDbDataSource.Size - 1, string.Empty);
            }
        }

        /// <summary>
        /// Zapisuje wlasciwosci do processh
        /// </summary>
        public static void SaveOperationPropertiesToDataSource(SAPbouiCOM.DataTable fromDataTable, SAPbouiCOM.DBDataSource toDbDataSource)
        {
            try
            {
                // This is a nested scan, comparing each table row against the source rows until a
                // match is found.
                for (int i = 0; i < fromDataTable.Rows.Count; i++)
                {
                    string currentDataTableRtgCode = fromDataTable.GetValue("U_RtgCode", i);
                    // Converted to int so that it compares by value with the source's operation
                    // code.
                    int currentDataTableRtgOprCode = Convert.ToInt32(fromDataTable.GetValue("U_RtgOprCode", i));
                    string currentDataTablePrpCode = fromDataTable.GetValue("U_PrpCode", i);

                    for (int j = 0; j < toDbDataSource.Size; j++)
                    {
                        string toDbDtRtgCode = toDbDataSource.GetValue("U_RtgCode", j).TrimEnd();
                        int toDbDtRtgOprCode = Convert.ToInt32(toDbDataSource.GetValue("U_RtgOprCode", j));
                        string toDbDtPrpCode = toDbDataSource.GetValue("U_PrpCode", j).TrimEnd();

                        // A row is identified only by all three keys together, and table rows with
                        // no match are skipped.
                        if (currentDataTableRtgCode == toDbDtRtgCode && currentDataTableRtgOprCode == toDbDtRtgOprCode && currentDataTablePrpCode == toDbDtPrpCode)
                        {
                            // Rows judged empty leave the source row's existing values unchanged.
                            if (IsOperationPropertyRowEmpty(fromDataTable, i) == false)
                            {
                                toDbDataSource.SetValue("U_PrpConType", j, fromDataTable.GetValue("conTypCol", i));
                                toDbDataSource.SetValue("U_PrpConValue", j, fromDataTable.GetValue("conValCol", i));
                                toDbDataSource.SetValue("U_PrpConValueTo", j, fromDataTable.GetValue("conVToCol", i));
                                toDbDataSource.SetValue("U_UnitOfMeasure", j, fromDataTable.GetValue("conUoMCol", i));
                            }

                            // Only the first matching source row is updated.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack trace kept.
                throw;
            }
        }
    }
}
