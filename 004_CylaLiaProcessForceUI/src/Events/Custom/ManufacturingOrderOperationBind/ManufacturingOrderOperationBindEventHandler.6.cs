/*
 * Handles combo-box changes on a form that binds manufacturing order operations to their input and
 * output items. Changing the operation or direction combo rebuilds the item combo from the order
 * held in FormDataHolder, filtered by operation code and direction. It then empties the properties
 * table after saving its current rows through SetValuesToProperties. Changing the item combo saves
 * and clears the properties table, reloads it for the chosen item and operation, and then
 * FillWordCodesNames and FillPropertyNames add display names to each row. The internalSelection
 * flag, held for the duration of each of the first three branches, keeps those branches from
 * running on selections the handler makes itself.
 */
#region

using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools.ItemUtils;

using CylaLia.ProcessForce.API.Enumerators;

using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Runtime.Remoting.Messaging;
#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Handler of ComboSelectAfter event for ManufacturingOrderOperationBindForm
        /// </summary>
        /// <param name="FormUID">UID of form in which event occured</param>
        /// <param name="itemEvent">Items event object</param>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the operation combo's value actually changed and the change was not
            // made while another branch of this handler held internalSelection.
            if (itemEvent.ItemUID == "OBPoprCbx" && itemEvent.ItemChanged && !internalSelection)
            {
                SAPbouiCOM.Form Form = itemEvent.CurrentForm;
                try
                {
                    // Set before the item combo is touched so the guarded branches ignore the
                    // selections made below; the finally block resets it and unfreezes the form
                    // even if a step throws.
                    internalSelection = true;
                    Form.Freeze(true);
                    var udo = FormDataHolder.GetResource(FormUID, "udo") as IManufacturingOrder;
                    UserDataSource dsk = Form.DataSources.UserDataSources.Item("OBPoprUDS");
                    string opr = dsk.Value.Trim();
                    string dir = Form.DataSources.UserDataSources.Item("OBDirUDS").Value.Trim();

                    // Any direction value other than "I", including an empty one, is treated as
                    // Output.
                    ItemDirection iodir = dir == "I" ? ItemDirection.Input : ItemDirection.Output;
                    // Keeps only the input/output rows of the chosen routing operation with the
                    // matching direction; each becomes a combo entry whose value is the IO
                    // operation code and whose description is the item code.
                    var data = udo.RoutingOperationInputOutput.Where(p => p.U_RtgOprCode.ToString() == opr && p.U_Direction == iodir).Select(p => new { p.U_IOOprCode, p.U_ItemCode });

                    ComboBox cbx = Form.Items.Item("OBItmCbx").Specific as ComboBox;
                    UITools.ClearComboBox(cbx, "0");

                    foreach(var x in data)
                    {
                        cbx.ValidValues.Add(x.U_IOOprCode.ToString(), x.U_ItemCode);
                    }
                    // Selects the entry with value "0", the same value passed to ClearComboBox
                    // above.
                    cbx.SelectExclusive("0", BoSearchKey.psk_ByValue);


                    //clear datatable Properties 
                    DataTable propData = Form.DataSources.DataTables.Item("OBPprpDT");
                    // The current rows are saved before Rows.Clear, because clearing first would
                    // leave SetValuesToProperties nothing to store for the previously selected
                    // item.
                    SetValuesToProperties(propData, FormUID);
                    propData.Rows.Clear();

                }
                finally
                {
                    internalSelection = false;
                    Form.Freeze(false);
                }
            }

            //On changing Direction 
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "OBDirCbx" && !internalSelection)
            {
                SAPbouiCOM.Form Form = itemEvent.CurrentForm;
                try
                {
                    Form.Freeze(true);
                    internalSelection = true;
                    var udo = FormDataHolder.GetResource(FormUID, "udo") as IManufacturingOrder;
                    UserDataSource dsk = Form.DataSources.UserDataSources.Item("OBPoprUDS");
                    string opr = dsk.Value.Trim();
                    string dir = Form.DataSources.UserDataSources.Item("OBDirUDS").Value.Trim();

                    ItemDirection iodir = dir == "I" ? ItemDirection.Input : ItemDirection.Output;
                    // Same filter as the operation branch, rerun because a new direction changes
                    // which rows match the same operation.
                    var data = udo.RoutingOperationInputOutput.Where(p => p.U_RtgOprCode.ToString() == opr && p.U_Direction == iodir).Select(p => new { p.U_IOOprCode, p.U_ItemCode });

                    ComboBox cbx = Form.Items.Item("OBItmCbx").Specific as ComboBox;
                    UITools.ClearComboBox(cbx, "0");

                    foreach (var x in data)
                    {
                        cbx.ValidValues.Add(x.U_IOOprCode.ToString(), x.U_ItemCode);
                    }
                    cbx.SelectExclusive("0", BoSearchKey.psk_ByValue);


                    //clear datatable Properties 
                    DataTable propData = Form.DataSources.DataTables.Item("OBPprpDT");
                    SetValuesToProperties(propData, FormUID);
                    propData.Rows.Clear();

                }
                finally
                {
                    internalSelection = false;
                    Form.Freeze(false);
                }

            }

            //on changine ITEM
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "OBItmCbx" && !internalSelection)
            {
                SAPbouiCOM.Form Form = itemEvent.CurrentForm;
                try
                {
                    internalSelection = true;
                    Form.Freeze(true);
                    // Saves and clears the previous item's properties before the new item's rows
                    // are loaded into the same table.
                    DataTable propData = Form.DataSources.DataTables.Item("OBPprpDT");
                    SetValuesToProperties(propData, FormUID);
                    propData.Rows.Clear();

                    string poprS = Form.DataSources.UserDataSources.Item("OBPoprUDS").Value.Trim();
                    string dirS = Form.DataSources.UserDataSources.Item("OBDirUDS").Value.Trim();
                    string itemS = Form.DataSources.UserDataSources.Item("OBItmUDS").Value.Trim();

                    // Fills the table for the newly selected item and the current operation.
                    SetValuesToDataTable(propData, FormUID, itemS, poprS);
                }
                finally
                {
                    internalSelection = false;
                    Form.Freeze(false);
                }
            }
            // Not guarded by internalSelection, so display names are refilled on every change of
            // the item combo, including changes made by the branches above.
            if (itemEvent.ItemUID == "OBItmCbx" && itemEvent.ItemChanged)
            {
                DataTable DT = itemEvent.CurrentForm.DataSources.DataTables.Item("OBPprpDT");
                FillWordCodesNames(DT);
                FillPropertyNames(DT);
            }
        }


        /// <summary>
        /// Walks every row; for each non-empty U_WordCode it looks up the name with
        /// Technology.GetWordName and writes it to WordName, while rows with an empty code keep
        /// whatever WordName they had.
        /// </summary>
        public static void FillWordCodesNames(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                // The cell value is cast to string, so this column is read as text.
                string code = (string)DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(code))
                {
                    string name = Technology.GetWordName("", code);
                    DT.SetValue("WordName", i, name);
                }
            }
        }

        /// <summary>
        /// Works like FillWordCodesNames, but maps U_PrpCode to PrpName through
        /// Technology.GetIOPropertyName; rows with an empty code are left unchanged.
        /// </summary>
        public static void FillPropertyNames(DataTable DT)
        {

            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string code = (string)DT.GetValue("U_PrpCode", i);
                if (!string.IsNullOrEmpty(code))
                {
                    string name = Technology.GetIOPropertyName("", code);
                    DT.SetValue("PrpName", i, name);
                }
            }
        }
    }
}
