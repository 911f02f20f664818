/*
 * When a data source loads on this form, the handler reads the transaction code picked in the
 * CFLJE choose-from-list. It queries two columns of @DORBEFEN_ORIP joined to OJDT on that code. If
 * either value is set, it drives the form: it activates a menu item, types the month string into
 * the uObjID cell of grid G_0, and activates another menu item. It then writes a column of the
 * @DORBEFEN_OPCH data table back to itself. The other handlers are empty.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var uidcode = "";
                var jeCfl = this.Application.Forms.GetForm(FormUID, itemEvent.FormTypeCount).ChooseFromLists.Item("CFLJE");
                // With no selection there is no code to look up, so the form is left unchanged.
                if (jeCfl.GetSelectedObjects() == null)
                {
                    return;
                }
                uidcode = jeCfl.GetSelectedObjects()?.GetValue("TransCode", 0).ToString() ?? "";
                var mySqlString = @"SELECT orip.""U_DORBEFEN_ORIPmD"", orip.""U_DORBEFEN_OPCH"" FROM OJDT inner join ""@DORBEFEN_ORIP"" orip on OJDT.""TransId""=orip.""U_DORBEFEN_ORID"" where ""TransCode""='{0}'";
                // Doubling apostrophes keeps a quote in the code from ending the SQL literal; O'K
                // becomes O''K.
                mySqlString = string.Format(mySqlString, uidcode.Replace("'", "''"));
                var rsQuery = (SAPbobsCOM.Recordset)CylaLia.ProcessForce.API.Core.Company.GetSboCompany().GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                rsQuery.DoQuery(mySqlString);
                // Only the first result row is read; fields 0 and 1 follow the order of the SELECT
                // list.
                string monthString = rsQuery.Fields.Item(0).Value;
                var opchMarker = rsQuery.Fields.Item(1).Value;
                // The recordset is a COM object, released once both values are copied out.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rsQuery);
                // Either a marker of 1 or a non-empty month string starts the input sequence.
                if ((opchMarker == 1 || monthString.Length > 0))
                {
                    Application.ActivateMenuItem("1290");
                    // Keystrokes go to the inner or outer form interface, as the event's
                    // FormInnerEvent flag says.
                    var sourceInterface = itemEvent.FormInnerEvent ? Application.Desktop.Desktop.FormInnerInterface : Application.Desktop.Desktop.FormOuterInterface;
                    var grid = itemEvent.Form.Item("G_0").Grid();
                    grid.SetCellFocus(1, grid.GetColIndexForId("uObjID"));
                    // The tab after the month string moves input on from the focused cell.
                    sourceInterface.SendInput(monthString + "\t");
                    Application.ActivateMenuItem("519");
                    if (opchMarker == 1)
                    {
                        // Blanking the column and writing its old value back leaves its content
                        // unchanged but assigns it again, run through WithoutEvents for this form.
                        CylaLia.Core.UI.UIFunctions.WithoutEvents(itemEvent.FormUID, () =>
                        {
                            var col = itemEvent.Form.DataSources.DataTables.Item("@DORBEFEN_OPCH").Columns.Item("U_DORBEFEN_OPCHM");
                            var value = col.Value.ToString();
                            col.Value = "";
                            col.Value = value;
                        });
                    }
                    else
                    {
                        // The same reassignment targets U_DORBEFEN_OPCHre when the marker is not
                        // 1.
                        CylaLia.Core.UI.UIFunctions.WithoutEvents(itemEvent.FormUID, () =>
                        {
                            var col = itemEvent.Form.DataSources.DataTables.Item("@DORBEFEN_OPCH").Columns.Item("U_DORBEFEN_OPCHre");
                            var value = col.Value.ToString();
                            col.Value = "";
                            col.Value = value;
                        });
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
