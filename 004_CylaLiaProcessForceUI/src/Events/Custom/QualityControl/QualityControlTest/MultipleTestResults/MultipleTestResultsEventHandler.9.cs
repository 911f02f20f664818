/*
 * Appends a fresh entry row to a test-results data table, but only once the current last row is
 * fully filled in, so users always get exactly one empty line to type into. The new row is
 * numbered and given the company date.
 */
using CylaLia.Core.Auth.Licensing.ClientData.Modules;
using CylaLia.ProcessForce.CustomEvents.Provider;
using CylaLia.ProcessForce.UI.CustomModules.Project;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

using CylaLia.Core.Forms;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.CustomModules.ProductionOperation;
using CylaLia.ProcessForce.Core.Gantt;
using CylaLia.ProcessForce.CustomFields.Scheduling;
using CylaLia.ProcessForce.ProductionOrder;
using System.Data;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Documents.Picking;
using CylaLia.ProcessForce.Documents;
using CylaLia.Core.DataBinding;
using CylaLia.ProcessForce.ReceiptFromProduction;
using CylaLia.ProcessForce.ProductionOrder.Test;
using CylaLia.ProcessForce.ProductionOrder.Components;
using CylaLia.ProcessForce.Core;
using CylaLia.Core.UI.Data.Enums;
using CylaLia.Core.UI.UserDefinedField;
using CylaLia.ProcessForce.DocumentSPs;
using CylaLia.ProcessForce.Douments;
using CylaLia.ProcessForce.Settings;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.Auth.Licensing.ClientData;
using CylaLia.Core.Shared.License.Serialization;
using CylaLia.ProcessForce.Licensing;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.Core.UI.Selection;
using CylaLia.ProcessForce.UI.Events.Custom.Workshop;

using DataTable = SAPbouiCOM.DataTable;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_QCTMulTsRs"; the handler has no effect on other
    /// forms.
    /// </summary>
    partial class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Checks Date, Time and InsCode on the last row, plus RefCode when referenceCodeBasedTests
        /// is true. Only if all of them are set does it add one row, so calling it again while that
        /// new row is still blank adds nothing.
        /// </summary>
        internal void AddNewLine(DataTable dataTable, Matrix matrix, bool referenceCodeBasedTests)
        {
            // The rows collection is a COM object, so it is released in the finally block even if
            // reading or writing a cell throws.
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;
            try
            {
                int rowCount = dataRows.Count;
                // Every check reads index rowCount - 1, which is the row the user most recently
                // worked on.
                dynamic refCode = dataTable.GetValue("RefCode", rowCount - 1);
                dynamic date = dataTable.GetValue("Date", rowCount - 1);

                dynamic time = dataTable.GetValue("Time", rowCount - 1);

                dynamic insCode = dataTable.GetValue("InsCode", rowCount - 1);

                if (!referenceCodeBasedTests)
                {
                    // A Date of DateTime.MinValue or DateTime.MaxValue counts as unset, the same
                    // as an empty Time or InsCode.
                    dynamic command = date != DateTime.MinValue && date != DateTime.MaxValue && !String.IsNullOrEmpty(time) && !String.IsNullOrEmpty(insCode);
                    if (command)
                    {
                        dataRows.Add(1);
                        // RowNo is 1-based. For example, with 3 rows, adding one makes Count 4,
                        // and the new row at index 3 gets RowNo 4.
                        dataTable.SetValue("RowNo", dataRows.Count - 1, dataRows.Count);
                        dataTable.SetValue("Date", dataRows.Count - 1, ConnectionHolder.GetCompanyDate(""));
                    }
                }
                else
                {
                    // This is the same completeness check, except that RefCode must also be filled
                    // before a row is added.
                    dynamic command1 = date != DateTime.MinValue && date != DateTime.MaxValue && !String.IsNullOrEmpty(time) && !String.IsNullOrEmpty(insCode) && !String.IsNullOrEmpty(refCode);
                    if (command1)
                    {
                        dataRows.Add(1);
                        dataTable.SetValue("RowNo", dataRows.Count - 1, dataRows.Count);
                        dataTable.SetValue("Date", dataRows.Count - 1, ConnectionHolder.GetCompanyDate(""));
                    }
                }
            }
            finally
            {
                // Only the rows collection is released here; the data table itself belongs to the
                // caller.
                Memory.ReleaseComObject(dataRows);
            }
        }
    }
}
