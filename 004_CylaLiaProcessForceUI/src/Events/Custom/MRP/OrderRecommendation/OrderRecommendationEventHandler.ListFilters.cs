/*
 * Validates rows of the order recommendation matrix (item 3) and narrows the choose-from-lists
 * opened from it, and handles its column 2. Before a list opens, OnChooseFromListBefore pushes
 * pending matrix edits into the OrdRecDT data table and reads the current row. It then either
 * cancels the event or narrows the list with conditions built by helper methods of this partial
 * class. OnPickerClickedBefore runs when a picker is clicked in column 7 and chooses which list
 * that column uses, so rows whose column 8 holds W reach the list with UID 3. OnItemPressedAfter
 * turns a press on column 2 with row 0 into setting that column to Y or N on every row.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Extensions;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI;


namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm0 = itemEvent.CurrentForm;
            ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            // Each branch matches one list UID, and an unmatched UID leaves the event untouched.
            // Matrix rows are 1-based and data table rows 0-based, so every lookup uses Row - 1:
            // matrix row 1 reads table index 0.
            if (oCFLEvento.ChooseFromListUID == "4")
            {
                ChooseFromList _ChooseFromList = oForm0.ChooseFromLists.Item("4");
                Matrix oMatrix = oForm0.Items.Item("3").Specific as SAPbouiCOM.Matrix;
                DataTable _OrdRecDT = oForm0.DataSources.DataTables.Item("OrdRecDT");

                try
                {
                    // The flush copies values still held by the matrix into OrdRecDT, so a code
                    // typed into the row but not yet committed is the one read below.
                    oMatrix.FlushToDataSource();
                    string VendorCode = _OrdRecDT.GetValue("7", itemEvent.Row - 1);

                    // An empty code cancels the list, and no conditions are set.
                    if(String.IsNullOrEmpty(VendorCode))
                    {
                        // Cancelling stops the list from opening at all instead of showing it
                        // unfiltered.
                        SetBubbleEvent(false);
                        return;
                    }

                    // The list is narrowed to the revisions that GetRevisionCodeConditions builds
                    // for the column 7 value.
                    _ChooseFromList.SetConditions(GetRevisionCodeConditions(VendorCode));

                }
                finally
                {
                    Memory.ReleaseComObject(_OrdRecDT);
                    Memory.ReleaseComObject(oMatrix);
                    Memory.ReleaseComObject(_ChooseFromList);
                }
            }
            else if (oCFLEvento.ChooseFromListUID == "CFL_BlanketAgreement")
            {
                ChooseFromList oChooseFromList = oForm0.ChooseFromLists.Item("CFL_BlanketAgreement");
                Matrix oMatrix = oForm0.Items.Item("3").Specific as Matrix;
                DataTable _OrdRecDT = oForm0.DataSources.DataTables.Item("OrdRecDT");

                try
                {
                    oMatrix.FlushToDataSource();
                    string _bpCode = _OrdRecDT.GetValue("12", itemEvent.Row - 1);
                    string _status = _OrdRecDT.GetValue("8", itemEvent.Row - 1);
                    DateTime _date = _OrdRecDT.GetValue("3", itemEvent.Row - 1);
                    string _itemCode = _OrdRecDT.GetValue("7", itemEvent.Row - 1);
                    double _quantity = _OrdRecDT.GetValue("5", itemEvent.Row - 1);

                    // The checks run in a fixed order and the first failure shows its own message
                    // and cancels. A row with status P, a non-empty business partner, a non-empty
                    // item and quantity 5 passes all four and goes on to the lookup.
                    if (_status != "P")
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_MRP_BlanketAgreementInvalidOrder");
                        SetBubbleEvent(false);
                        return;
                    }

                    if (String.IsNullOrEmpty(_bpCode))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_MRP_BlanketAgreementInvalidBpCode");
                        SetBubbleEvent(false);
                        return;
                    }

                    if (String.IsNullOrEmpty(_itemCode))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_MRP_BlanketAgreementInvalidItemCode");
                        SetBubbleEvent(false);
                        return;
                    }

                    // A zero or negative quantity is rejected before the database lookup, so
                    // GetBlanketAgreements only ever receives positive quantities.
                    if (_quantity <= 0)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_MRP_BlanketAgreementInvalidQuantity");
                        SetBubbleEvent(false);
                        return;
                    }

                    // The lookup uses the business partner, date, item and quantity read from the
                    // row.
                    List<int> _blanketAgreementNumbers = GetBlanketAgreements(_bpCode, _date, _itemCode, _quantity);

                    // An empty result cancels with a message rather than opening a list whose
                    // conditions could match nothing.
                    if (_blanketAgreementNumbers.Count == 0)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_MRP_NoMatchingBlanketAgreements");
                        SetBubbleEvent(false);
                        return;
                    }

                    // The conditions are built against this list object and limit it to the
                    // agreement numbers just found.
                    oChooseFromList.SetConditions(GetBlanketAgreementsConditions(oChooseFromList, _blanketAgreementNumbers));
                }
                finally
                {
                    Memory.ReleaseComObject(_OrdRecDT);
                    Memory.ReleaseComObject(oMatrix);
                    Memory.ReleaseComObject(oChooseFromList);
                }
            }
            else if (oCFLEvento.ChooseFromListUID == "CFL_UnitOfMeasure")
            {
                DataTable _OrdRecDT = oForm0.DataSources.DataTables.Item("OrdRecDT");

                try
                {
                    // This branch reads only the DefUnitGrp column and does not flush the matrix
                    // first. An empty group skips SetConditions and lets the list open with
                    // whatever conditions it already has, without cancelling.
                    string definitionUOMGroup = _OrdRecDT.GetValue("DefUnitGrp", itemEvent.Row - 1).ToString();

                    if (!String.IsNullOrEmpty(definitionUOMGroup))
                    {
                        ChooseFromList _ChooseFromList = oForm0.ChooseFromLists.Item("CFL_UnitOfMeasure");
                        try
                        {
                            _ChooseFromList.SetConditions(GetUnitOfMeasureConditions(definitionUOMGroup));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(_ChooseFromList);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(_OrdRecDT);
                }
            }
            else if (oCFLEvento.ChooseFromListUID == "3")
            {
                ChooseFromList oChooseFromList = oForm0.ChooseFromLists.Item("3");
                try
                {
                    // The product tree conditions do not depend on the row and are set every time
                    // this list opens.
                    oChooseFromList.SetConditions(GetProductTreeConditions());
                }
                finally
                {
                    Memory.ReleaseComObject(oChooseFromList);
                }
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm0 = itemEvent.CurrentForm;
            try
            {
                // Only the picker in column 7 of matrix 3 is handled, and the form is released
                // whatever the branch.
                if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "7")
                {
                    Matrix oMatrix = oForm0.Items.Item("3").Specific as Matrix;
                    DataTable _OrdRecDT = oForm0.DataSources.DataTables.Item("OrdRecDT");

                    Column oColumn = oMatrix.Columns.Item("7");

                    try
                    {
                        oMatrix.FlushToDataSource();
                        string reccommendationType = _OrdRecDT.GetValue("8", itemEvent.Row - 1);
                        // The list UID must be set here, before the picker opens, because the
                        // column's UID decides which list opens and so which branch of
                        // OnChooseFromListBefore runs. A row whose column 8 is W gets list 3 with
                        // the product tree conditions, and any other value gets CFL_ItemCodes.
                        if (reccommendationType == "W")
                            oColumn.ChooseFromListUID = "3";
                        else
                            oColumn.ChooseFromListUID = "CFL_ItemCodes";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(_OrdRecDT);
                        Memory.ReleaseComObject(oMatrix);
                        Memory.ReleaseComObject(oColumn);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(oForm0);
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm0 = itemEvent.CurrentForm;
            // The flush makes the table hold the checkbox state the user just changed before the
            // second block reads it.
            if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "2")
            {
                Items _Items3 = oForm0.Items;
                Item _Item3 = _Items3.Item("3");
                Matrix _Matrix3 = _Item3.Specific as Matrix;
                _Matrix3.FlushToDataSource();
                Memory.ReleaseComObject(_Matrix3);
                Memory.ReleaseComObject(_Item3);
                Memory.ReleaseComObject(_Items3);
            }
            if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "2")
            {
                DataSource _DataSources3 = oForm0.DataSources;
                DataTables _DataTables3 = _DataSources3.DataTables;
                DataTable _OrdRecDT3 = _DataTables3.Item("OrdRecDT");
                DataRows _Rows3 = _OrdRecDT3.Rows;
                int _RowsCount3 = _Rows3.Count;
                Matrix _Matrix4 = oForm0.Items.Item("3").Specific as Matrix;
                try
                {
                    // Freezing stops the form from redrawing for each SetValue and reload. The
                    // finally block unfreezes it even if a step throws.
                    oForm0.Freeze(true);
                    // Only Row 0 toggles the whole column. A press on an ordinary row does nothing
                    // here beyond the flush above.
                    if (itemEvent.Row == 0)
                    {
                        // When GetCheckingStatus reports true for column 2, every row is set to N,
                        // otherwise every row to Y. The row count was read before the loop, so
                        // with 4 rows indexes 0 to 3 are written.
                        if (GetCheckingStatus(_OrdRecDT3, "2"))
                        {
                            for (int i = 0; i < _RowsCount3; i++)
                            { _OrdRecDT3.SetValue("2", i, "N"); };
                        }
                        else
                        {
                            for (int i = 0; i < _RowsCount3; i++)
                            { _OrdRecDT3.SetValue("2", i, "Y"); };
                        }
                        // The loop changed only the data table, so the matrix is reloaded from it
                        // to show the new values.
                        _Matrix4.LoadFromDataSourceEx(false);
                        // Switching from OK to update mode marks the form as changed, so the
                        // toggled values are treated as edits to be saved. Other modes are left as
                        // they are.
                        if (oForm0.Mode == BoFormMode.fm_OK_MODE)
                        {
                            oForm0.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                finally
                {
                    oForm0.Freeze(false);
                    Memory.ReleaseComObject(_Matrix4);
                    Memory.ReleaseComObject(_Rows3);
                    Memory.ReleaseComObject(_OrdRecDT3);
                    Memory.ReleaseComObject(_DataTables3);
                    Memory.ReleaseComObject(_DataSources3);
                }
            }
            Memory.ReleaseComObject(oForm0);
        }
    }
}
