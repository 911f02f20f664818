/*
 * Handles clicks on the context-menu entry added by PurchaseRequestContextMenuInitializer on the
 * same form type. It reads the document number and series from two form fields and looks up the
 * purchase request's DocEntry in OPRQ. It takes the line number of the right-clicked row from the
 * PRQ1 data source and opens a plugin form with these values as parameters. It depends on the
 * static RowNo that the initializer sets during the right-click, so that right-click must come
 * before this click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.PurchaseRequest
{
    [EnableEvent("1470000200")]
    public class PurchaseRequestContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form pForm;
            Items pItems;
            Item pItem;
            EditText pEditText;
            Item pComboItem;
            ComboBox pCombo;
            int docNum;
            int series;
            int purchaseRequestDocEntry;
            pForm = menuEvent.CurrentForm;
            // The form is frozen for every menu click on this form type, not only for this entry,
            // and the outer finally unfreezes it even when parsing or lookup throws.
            pForm.Freeze(true);
            try
            {
                if (menuEvent.MenuUID == "shwMRLM")
                {
                    pItems = pForm.Items;
                    pItem = pItems.Item("8");
                    pEditText = pItem.Specific as EditText;
                    pComboItem = pItems.Item("88");
                    pCombo = pComboItem.Specific as ComboBox;
                    try
                    {
                        // Convert.ToInt32 throws on empty or non-numeric text; the inner finally
                        // still releases the COM objects and the outer one unfreezes the form.
                        docNum = Convert.ToInt32(pEditText.Value);
                        series = Convert.ToInt32(pCombo.Selected.Value);
                        purchaseRequestDocEntry = GetPurchaseRequestDocEntry(docNum, series);
                        // RowNo above zero means a matrix row was right-clicked; a DocEntry of -1
                        // means the lookup failed, and in either case nothing opens.
                        if( PurchaseRequestContextMenuInitializer.RowNo>0 && purchaseRequestDocEntry>0)
                        {
                            // RowNo is a 1-based matrix row, while GetValue takes a 0-based
                            // offset, so row 3 reads offset 2; the value is trimmed before
                            // parsing.
                            var lineNum= int.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("PRQ1").GetValue("LineNum", PurchaseRequestContextMenuInitializer.RowNo - 1).Trim());
                            
                            API.UI.FormOpener.OpenAppEnginePluginForm("DORBEFEN_PPF_MAP", new Dictionary<string, string>
                            {
                                { "recCode",string.Empty},
                                { "scenarioCode",string.Empty},
                                { "docType","1470000113"},
                                { "docKey",purchaseRequestDocEntry.ToString()},
                                { "docLineNum",lineNum.ToString()},
                                { "includeUnrealizedRecommendations","false"},
                                { "runId",string.Empty}
                            });
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { pCombo, pComboItem, pEditText, pItem, pItems });
                    }
                }
            }
            finally
            {
                pForm.Freeze(false);
            }
        }
        /// <summary>
        /// Returns the DocEntry of the OPRQ row matching both DocNum and Series, or -1 when no row
        /// matches or any exception is caught. For example, docNum 15 in series 3 with no match
        /// returns -1.
        /// </summary>
        public int GetPurchaseRequestDocEntry(int docNum, int series)
        {
            try
            {
                var qm = new CylaLia.Core.DI.Database.QueryManager();
                qm.SimpleTableName = "OPRQ";
                qm.SetSimpleResultFields("DocEntry");
                qm.SetSimpleWhereFields("DocNum", "Series");
                // The using block disposes the result set on both return paths.
                using (var r = qm.ExecuteSimpleParameters("", docNum, series))
                {
                    if (r.RecordCount == 0)
                    {
                        return -1;
                    }
                    else
                    {
                        return r.Fields.Item("DocEntry").Value;
                    }
                }
            }
            catch
            {
                return -1;
            }
        }
    }
}
