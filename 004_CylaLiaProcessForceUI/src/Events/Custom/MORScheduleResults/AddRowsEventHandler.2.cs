/*
 * Filters the choose-from-list lookups of a row-adding form and fills a series picker, then adds
 * the rows when the "AddRows" button is pressed. Before a lookup opens, the item code and revision
 * of the current row are read from the form's "Data" table and turned into list conditions. The
 * series lookup is different: it loads document series into the "SeriesDT" table and opens a data
 * selector form in place of the standard list. The add itself runs AddRowsToParentForm on a
 * background task, and any error is shown as a message.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    [EnableEvent("DORBEFEN_ADDMORROWS")]
    internal partial class AddRowsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Chooses the filter by list UID, and any other UID opens unfiltered. The COM objects
        /// fetched above are released in the finally block, both on return and when an exception is
        /// thrown.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            string uid = cflEvent.ChooseFromListUID;
            Form form = itemEvent.CurrentForm;
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            DataTable dummyTable = dataTables.Item("Data");
            DataTable series = dataTables.Item("SeriesDT");

            try
            {
                switch (uid)
                {
                    case ("ItmCodeCFL"):
                    case ("ItmNameCFL"):
                        {
                            // Here the event row is used directly as the data table index.
                            string itemCode = dummyTable.GetValue("ItemCode", itemEvent.Row);
                            string revisionCode = dummyTable.GetValue("Revision", itemEvent.Row);

                            Conditions cons = new Conditions();
                            // Conditions are added only when an item is set and its revision is
                            // still empty. Otherwise an empty Conditions object is set, so this
                            // handler applies no filter.
                            if (!string.IsNullOrEmpty(itemCode) && string.IsNullOrEmpty(revisionCode))
                            {
                                // The default revision of the item becomes the filter value, and
                                // the routing code returned alongside it is not used.
                                var DefaultRevision = ItemUtils.ItemDetails.GetDefaultRevisionForItem("",itemCode, out  var DefaultRoutingCode);
                                AddConditions(ref cons, itemCode, DefaultRevision);
                            }

                            form.ChooseFromLists.Item(uid).SetConditions(cons);
                            break;
                        }

                    case ("RtgCodeCFL"):
                        {
                            // Maps the visible grid row to its data table row, because sorting in
                            // the grid can make the two differ.
                            int dataTableRow = (form.Items.Item(itemEvent.ItemUID).Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                            string itemCode = dummyTable.GetValue("ItemCode", dataTableRow);
                            string revisionCode = dummyTable.GetValue("Revision", dataTableRow);
                            var list = GetAvalibleRouting(itemCode, revisionCode);

                            // With no routing for the item and revision, the lookup is cancelled;
                            // the conditions below are still set.
                            if (list.Count == 0)
                            {
                                SetBubbleEvent(false);
                            }

                            // Builds one OR term per routing code, for example codes R1 and R2
                            // give U_RtgCode = R1 OR U_RtgCode = R2.
                            form.ChooseFromLists.Item(uid).SetConditions(CylaLia.Core.UI.Tools.ChooseFromListConditionTools.AddOrConditions(list.ToArray(), "U_RtgCode"));
                            break;
                        }

                    case ("ReviCFL"):
                        {
                            var itemCode = dummyTable.GetValue("ItemCode", itemEvent.Row);
                            ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, itemCode);
                            break;
                        }

                    case ("SeriesCFL"):
                        {
                            // Earlier rows are cleared so that opening the lookup again does not
                            // stack duplicates.
                            series.Rows.Clear();
                            Dictionary<string, string> documentSeries = CylaLia.Core.DI.Tools.DocumentsHelper.GetDocumentSeries(string.Empty, "DORBEFEN_ManufacOrd");
                            // Nothing in this method catches the exception, so it leaves the
                            // handler after the finally block runs.
                            if (documentSeries == null || !documentSeries.Any())
                            {
                                throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ThereIsNoAvailableSeries"));
                            }
                            // All rows are added at once, then filled by index from zero in
                            // dictionary order.
                            series.Rows.Add(documentSeries.Count);

                            var i = 0;
                            foreach (var serie in documentSeries)
                            {
                                series.SetValue("SeriesID", i, serie.Key);
                                series.SetValue("SeriesName", i, serie.Value);
                                i++;
                            }

                            // The selector is set up through static properties, so they must all
                            // be set before OpenForm reads them.
                            DataSelectorForm.AutoCallWhenOneResult = true;
                            DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_SERIES_FIELD");
                            DataSelectorForm.DataTable = series;
                            DataSelectorForm.MultipleSelection = false;
                            DataSelectorForm.InfoMessage = string.Empty;
                            DataSelectorForm.FormUid = itemEvent.FormUID;
                            DataSelectorForm.GridCaptions = new[] { Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SeriesID"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SeriesName") };
                            DataSelectorForm.OpenForm("SeriesCFL", itemEvent, true);
                            // Cancels the standard list so that only the selector form appears.
                            SetBubbleEvent(false);
                            break;
                        }
                }

                return;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(series);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dummyTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }

        /// <summary>
        /// Adds two conditions, each in its own brackets, joined by AND: U_ItemCode equal to the
        /// item and U_Revision equal to the revision.
        /// </summary>
        private static void AddConditions(ref Conditions conditions, string itemCode, string revisionCode)
        {
            Condition cond;

            cond = (Condition)conditions.Add();
            cond.BracketOpenNum = 1;
            cond.Alias = "U_ItemCode";
            cond.Operation = BoConditionOperation.co_EQUAL;
            cond.CondVal = itemCode;
            cond.Relationship = BoConditionRelationship.cr_AND;
            cond.BracketCloseNum = 1;

            cond = (Condition)conditions.Add();
            cond.BracketOpenNum = 1;
            cond.Alias = "U_Revision";
            cond.Operation = BoConditionOperation.co_EQUAL;
            cond.CondVal = revisionCode;
            cond.BracketCloseNum = 1;
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("AddRows"))
            {
                Form form = itemEvent.CurrentForm;
                // The add runs on a worker task, so the event handler returns at once. Exceptions
                // are caught inside the task because nothing awaits it.
                Task.Run(() =>
                {
                    try
                    {
                        AddRowsToParentForm(form);
                    }
                    catch (DataLayerConnectionNotEstablischedException dlc)
                    {
                        // A missing data layer connection gets its own translated message instead
                        // of the raw exception text.
                        CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataLayerDisabled"), dlc, false);
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
                    }
                });
            }
        }
    }
}
