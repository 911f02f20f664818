/*
 * Copies the values in the item details form's planning controls back into the revision line of
 * the "@DORBEFEN_IDT1" data source whose code matches the revision combo box, then reloads the
 * revision matrix from that data source. An item details document is loaded from the form only to
 * give the ordered list of revisions and their codes. The writes go straight to the form's data
 * source, not to that document. Values come from check boxes, edit texts and user data sources on
 * the form. The key-down-after override has an empty body.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    /// <summary>
    /// The attribute is given the "DORBEFEN_ItemDetails" identifier, and the class builds on
    /// ApplicationItemEvent, whose key-down-after hook it overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemDetails")]
    internal class ItemDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// All item and data source lookups run before the try block, so an exception there skips
        /// both the unfreeze and the release in the finally block.
        /// </summary>
        private void SynchronizePanningDataTab(SAPbouiCOM.Form form)
        {
            // The document only serves as a reader of revision codes in row order, and nothing is
            // saved from it here.
            IItemDetails ItemDetails = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemDetails);
            (ItemDetails as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, "header", "idtRevMtx");
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.DataSource dataSources = form.DataSources;
            SAPbouiCOM.DBDataSources DBDataSources = dataSources.DBDataSources;
            SAPbouiCOM.DBDataSource DBDataSourceLine = DBDataSources.Item("@DORBEFEN_IDT1");
            SAPbouiCOM.Item revCodeItem = items.Item("pldevcbx");
            ComboBox revCodeCombobox = (ComboBox)revCodeItem.Specific;
            SAPbouiCOM.Item revMatrixItem = items.Item("idtRevMtx");
            Matrix revMatrix = (Matrix)revMatrixItem.Specific;

            SAPbouiCOM.Item pldFpDCh = items.Item("pldFpDChx");
            CheckBox pldForcePchk = (CheckBox)pldFpDCh.Specific;
            SAPbouiCOM.Item pldUiPch = items.Item("pldUiPChx");
            CheckBox pldUsePerchk = (CheckBox)pldUiPch.Specific;
            SAPbouiCOM.Item pldOrdMltp = items.Item("pldOrMTxt");
            SAPbouiCOM.Item pldMinOrdQty = items.Item("pldMiQTxt");
            SAPbouiCOM.Item pldMaxOrdQty = items.Item("pldMaQTxt");
            EditText pazOrdMltpTxt = (EditText)pldOrdMltp.Specific;
            EditText pldMinOrdQtyTxt = (EditText)pldMinOrdQty.Specific;
            EditText pldMaxOrdQtyTxt = (EditText)pldMaxOrdQty.Specific;
            try
            {
                // Freezing stops redraw while many fields are set, and the finally block unfreezes
                // the form even when a SetValue call throws.
                form.Freeze(true);
                int rowIndex = 0;
                // Revisions are walked in the order they were loaded from the "idtRevMtx" matrix,
                // so rowIndex is also the offset of the same revision in the "@DORBEFEN_IDT1" data
                // source. If those two orders ever differ, the values land on another revision's
                // row.
                foreach (IItemDetailsRevisions rev in ItemDetails.Revisions)
                {
                    // Each revision whose code equals the combo value gets written, so duplicate
                    // codes all receive the same values. When no code matches, nothing is written,
                    // but the matrix is still reloaded.
                    if (rev.U_Code == revCodeCombobox.Value)
                    {
                        // Check box states are stored as "Y" or "N" rather than as booleans.
                        DBDataSourceLine.SetValue("U_ForcePrimaryDemand", rowIndex, pldForcePchk.Checked ? "Y" : "N");
                        DBDataSourceLine.SetValue("U_UseItmPerPurchUnit", rowIndex, pldUsePerchk.Checked ? "Y" : "N");
                        // User data source and edit text values are copied as text, unchanged and
                        // without checks.
                        DBDataSourceLine.SetValue("U_PlanningMethod", rowIndex, form.DataSources.UserDataSources.Item("PlnMetUds").Value);
                        DBDataSourceLine.SetValue("U_ILeadTimeScope", rowIndex, form.DataSources.UserDataSources.Item("IltScpUds").Value);
                        DBDataSourceLine.SetValue("U_ProcurementMethod", rowIndex, form.DataSources.UserDataSources.Item("PrcMetUds").Value);
                        DBDataSourceLine.SetValue("U_ComponentWH", rowIndex, form.DataSources.UserDataSources.Item("CmpWhsUds").Value);
                        DBDataSourceLine.SetValue("U_OrderInterval", rowIndex, form.DataSources.UserDataSources.Item("ordIntUds").Value);
                        DBDataSourceLine.SetValue("U_OrderMultiple", rowIndex, pazOrdMltpTxt.Value);
                        DBDataSourceLine.SetValue("U_LeadTime", rowIndex, form.DataSources.UserDataSources.Item("LedTimUds").Value);
                        DBDataSourceLine.SetValue("U_ToleranceDays", rowIndex, form.DataSources.UserDataSources.Item("TolDayUds").Value);
                        DBDataSourceLine.SetValue("U_ILeadTime", rowIndex, form.DataSources.UserDataSources.Item("ILeadTUds").Value);
                        DBDataSourceLine.SetValue("U_MinOrderQty", rowIndex, pldMinOrdQtyTxt.Value);
                        DBDataSourceLine.SetValue("U_MaxOrderQty", rowIndex, pldMaxOrdQtyTxt.Value);
                        DBDataSourceLine.SetValue("U_InternalLeadTimeTransfer", rowIndex, form.DataSources.UserDataSources.Item("ILedTTUds").Value);
                    }
                    // The index advances for every revision, matching or not, so it stays equal to
                    // the data source row offset.
                    rowIndex++;
                }
                // Reloading from the data source makes the edited row show the new values in the
                // matrix.
                revMatrix.LoadFromDataSourceEx(true);
            }
            finally
            {
                form.Freeze(false);
                // This releases the COM wrappers for the UI objects used here. The form itself is
                // not passed in.
                Tools.Memory.ReleaseComObject(pldMaxOrdQtyTxt, pldMinOrdQtyTxt, pazOrdMltpTxt, pldMaxOrdQty, pldMinOrdQty, pldOrdMltp, pldUsePerchk, pldUiPch, pldForcePchk, pldFpDCh, revMatrix, revMatrixItem, revCodeCombobox, revCodeItem, DBDataSourceLine, DBDataSources, dataSources, items);
            }

        }


        /// <summary>
        /// Key presses on this form trigger no action here.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
