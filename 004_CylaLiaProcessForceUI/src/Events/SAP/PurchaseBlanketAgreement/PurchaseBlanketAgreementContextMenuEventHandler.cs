/*
 * Adds a right-click action to the blanket purchase agreement form that opens the app-engine
 * plugin form "DORBEFEN_PPF_MAP" for the clicked matrix row. When that menu entry is clicked, the
 * handler reads the document number, series and business partner code from the form. It looks up
 * the agreement's AbsID in OOAT with them. It then passes that key and the row number recorded by
 * PurchaseBlanketAgreementContextMenuInitializer to the plugin form. The handler depends on that
 * initializer having run OnRightClickBefore first, since RowNo is only set there.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.PurchaseBlanketAgreement
{
    [EnableEvent("1250000102")]
    public class PurchaseBlanketAgreementContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var CurrentForm = menuEvent.CurrentForm;
            // The form stays frozen while items are read; the outer finally unfreezes it even if a
            // lookup or conversion throws.
            CurrentForm.Freeze(true);
            try
            {
                switch (menuEvent.MenuUID)
                {
                    case "shwMRLM":
                        var items = CurrentForm.Items;
                        var docNumItem = items.Item("1250000004");
                        var docNumEdit = docNumItem.Specific as SAPbouiCOM.EditText;
                        var bpCodeItem = items.Item("1250000006");
                        var bpCodeEdit = bpCodeItem.Specific as SAPbouiCOM.EditText;
                        var seriesItem = items.Item("1980000077");
                        var seriesCombo = seriesItem.Specific as SAPbouiCOM.ComboBox;
                        try
                        {
                            // A non-numeric document number or series makes Convert.ToInt32 throw,
                            // so no plugin form opens and the exception leaves this method after
                            // cleanup.
                            var docNum = Convert.ToInt32(docNumEdit.Value);
                            var series = Convert.ToInt32(seriesCombo.Selected.Value);
                            var bpCode = bpCodeEdit.Value;
                            var docAbsID = GetPurchaseBlanketAgreementAbsID(docNum, series, bpCode);
                            // RowNo is static and holds the row of the most recent right-click. A
                            // lookup miss returns -1, which this check turns into doing nothing.
                            // For example, row 3 with AbsID 17 sends docKey "17" and docLineNum
                            // "3".
                            if (PurchaseBlanketAgreementContextMenuInitializer.RowNo > 0 && docAbsID > 0)
                                FormOpener.OpenAppEnginePluginForm("DORBEFEN_PPF_MAP", new Dictionary<string, string>()
                                {
                                    { "recCode", string.Empty },
                                    { "scenarioCode",string.Empty},
                                    { "docType","BlanketPurchaseAgreements"},
                                    { "docKey",  docAbsID.ToString()},
                                    { "docLineNum",PurchaseBlanketAgreementContextMenuInitializer.RowNo.ToString()},
                                    { "includeUnrealizedRecommendations" , "false"},
                                    { "runId",string.Empty}
                                });
                        }
                        finally
                        {
                            // Every COM wrapper fetched above is released, the last acquired
                            // first, whether or not the lookup succeeded.
                            Memory.ReleaseComObject(new object[] { seriesCombo, seriesItem, bpCodeEdit, bpCodeItem, docNumEdit, docNumItem, items });
                        }
                        break;
                }
            }
            finally
            {
                CurrentForm.Freeze(false);
            }
            
        }

        /// <summary>
        /// Returns the AbsID of the matching OOAT row, or -1 when no row matches; a query failure
        /// is passed on to the caller.
        /// </summary>
        public int GetPurchaseBlanketAgreementAbsID(int docNum, int series, string bpCode)
        {
            try
            {
                var query = new QueryManager();
                query.SimpleTableName = "OOAT";
                query.SetSimpleResultFields(new string[] { "AbsID" });
                query.SetSimpleWhereFields(new string[] { "Number", "Series", "BpCode" });
                // The three values bind in the same order as the where fields: Number, then
                // Series, then BpCode. The using block disposes the recordset on both return
                // paths.
                using (var recordset = query.ExecuteSimpleParameters("", new object[] { docNum, series, bpCode }))
                {
                    if (recordset.RecordCount == 0)
                        return -1;
                    // If several rows matched, only the current (first) row's AbsID is returned.
                    return recordset.Fields.Item("AbsID").Value;
                }
            }
            catch
            {
                // A query failure is passed on to the caller rather than reported as "not found".
                throw;
            }
        }
    }
}
