/*
 * Restricts the choose-from-list pickers on the order recommendation form before they open, based
 * on the matrix row the user is working in. For lists that depend on the row, the handler flushes
 * matrix "3" into the "OrdRecDT" data table and reads that row's values. It then either sets
 * conditions on the list or stops the event when a required value is missing. Each branch takes
 * COM objects from the form and releases them in a finally block, including on early returns. List
 * "3" gets conditions that do not depend on the row.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using Form = SAPbouiCOM.Form;

    [EnableEvent("DORBEFEN_OrdRec")]
    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Dispatches on the list UID, and at most one branch runs per event because each earlier
        /// branch returns; an unrecognised UID leaves the event untouched.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form sapForm = itemEvent.CurrentForm;
            ChooseFromListEvent CFLEvent = itemEvent.CFL_Event;

            if (CFLEvent.ChooseFromListUID == "4")
            {
                ChooseFromListCollection CFLs = sapForm.ChooseFromLists;
                ChooseFromList CFL = CFLs.Item("4");

                Items formItems = sapForm.Items;
                Item matrixItem = formItems.Item("3");

                Matrix matrix = matrixItem.Specific as Matrix;

                DataSource dataSources = sapForm.DataSources;
                DataTables dataTables = dataSources.DataTables;
                DataTable documentDataTable = dataTables.Item("OrdRecDT");
                try
                {
                    // Pushes values just typed in the matrix into OrdRecDT; without it GetValue
                    // could return the row's previous contents.
                    matrix.FlushToDataSource();

                    // Matrix rows are 1-based while DataTable rows are 0-based, so matrix row 1
                    // reads data table row 0.
                    string ItemCode = documentDataTable.GetValue("7", itemEvent.Row - 1);

                    if (string.IsNullOrEmpty(ItemCode))
                    {
                        // Without an item code there is nothing to filter by, so the handler
                        // returns with bubbling turned off and sets no conditions.
                        SetBubbleEvent(false);
                        return;
                    }

                    CFL.SetConditions(GetRevisionCodeConditions(ItemCode));
                    return;
                }
                finally
                {
                    // Released in reverse order of acquisition, and this block runs on every
                    // return path of the try block.
                    Memory.ReleaseComObject(documentDataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(matrixItem);
                    Memory.ReleaseComObject(formItems);
                    Memory.ReleaseComObject(CFL);
                    Memory.ReleaseComObject(CFLs);
                }
            }

            if (CFLEvent.ChooseFromListUID == "CFL_BlanketAgreement")
            {
                ChooseFromListCollection CFLs = sapForm.ChooseFromLists;
                ChooseFromList CFL = CFLs.Item("CFL_BlanketAgreement");

                Items formItems = sapForm.Items;
                Item matrixItem = formItems.Item("3");

                Matrix matrix = matrixItem.Specific as Matrix;

                DataSource dataSources = sapForm.DataSources;
                DataTables dataTables = dataSources.DataTables;
                DataTable documentDataTable = dataTables.Item("OrdRecDT");
                try
                {
                    matrix.FlushToDataSource();

                    string bpCode = documentDataTable.GetValue("12", itemEvent.Row - 1);
                    string productionOrderType = documentDataTable.GetValue("8", itemEvent.Row - 1);
                    DateTime blanketAgreementDate = documentDataTable.GetValue("3", itemEvent.Row - 1);
                    string itemCode = documentDataTable.GetValue("7", itemEvent.Row - 1);
                    double quantity = documentDataTable.GetValue("5", itemEvent.Row - 1);

                    // The checks run in order, and the first failure shows its status message and
                    // stops the event. For example, a row with type "P", a business partner and an
                    // item but quantity 0 fails only the quantity check.
                    if (productionOrderType != "P")
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_MRP_BlanketAgreementInvalidOrder");
                        SetBubbleEvent(false);
                        return;
                    }

                    if (string.IsNullOrEmpty(bpCode))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_MRP_BlanketAgreementInvalidBpCode");
                        SetBubbleEvent(false);
                        return;
                    }

                    if (string.IsNullOrEmpty(itemCode))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_MRP_BlanketAgreementInvalidItemCode");
                        SetBubbleEvent(false);
                        return;
                    }

                    // Zero is rejected along with negative quantities.
                    if (quantity <= 0)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_MRP_BlanketAgreementInvalidQuantity");
                        SetBubbleEvent(false);
                        return;
                    }

                    // An empty result stops the event with its own message instead of opening the
                    // list with no matching agreements.
                    List<int> matchingAgreements = GetBlanketAgreements(bpCode, blanketAgreementDate, itemCode, quantity);
                    if (matchingAgreements.Count == 0)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_MRP_NoMatchingBlanketAgreements");
                        SetBubbleEvent(false);
                        return;
                    }

                    // Conditions built from the list and the matching agreement numbers are
                    // applied to this list.
                    CFL.SetConditions(GetBlanketAgreementsConditions(CFL, matchingAgreements));
                    return;
                }
                finally
                {
                    Memory.ReleaseComObject(documentDataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(matrixItem);
                    Memory.ReleaseComObject(formItems);
                    Memory.ReleaseComObject(CFL);
                    Memory.ReleaseComObject(CFLs);
                }
            }

            // Only the data table is needed here, so no matrix or item objects are fetched. The
            // list object is taken, and released in the nested try, only when a unit group exists.
            if (CFLEvent.ChooseFromListUID == "CFL_UnitOfMeasure")
            {
                DataSource dataSources = sapForm.DataSources;
                DataTables dataTables = dataSources.DataTables;
                DataTable documentDataTable = dataTables.Item("OrdRecDT");
                try
                {
                    var defaultUnitGroup = documentDataTable.GetValue("DefUnitGrp", itemEvent.Row - 1).ToString();

                    // An empty default unit group sets no conditions on the list, and the event
                    // still proceeds.
                    if (!string.IsNullOrEmpty(defaultUnitGroup))
                    {
                        var cfl = sapForm.ChooseFromLists.Item("CFL_UnitOfMeasure");
                        try
                        {
                            cfl.SetConditions(GetUnitOfMeasureConditions(defaultUnitGroup));
                        }
                        finally { Memory.ReleaseComObject(cfl); }
                    }
                    return;
                }
                finally
                {
                    Memory.ReleaseComObject(documentDataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                }
            }

            // Unlike the other branches, this one reads no row data, so its conditions are the
            // same for every row.
            if (CFLEvent.ChooseFromListUID == "3")
            {
                ChooseFromListCollection CFLs = sapForm.ChooseFromLists;
                ChooseFromList CFL = CFLs.Item("3");
                try { CFL.SetConditions(GetProductTreeConditions()); }
                finally
                {
                    Memory.ReleaseComObject(CFL);
                    Memory.ReleaseComObject(CFLs);
                }
            }
        }
    }
}
