/*
 * Lets the user pick an operation, a direction and an item on the operation-bind form, and edit
 * that item's property conditions in the form data table "OBPprpDT". Each edit cycle works against
 * the manufacturing order object that FormDataHolder keeps for the form under "udo". On any combo
 * change, the rows currently in the table are first written back into that order's input/output
 * properties, and then the table is cleared. A change of operation or direction rebuilds the item
 * combo from the order's matching routing input/output lines. A change of item reloads the table
 * and fills in word and property names. The shared internalSelection flag stops nested handling
 * while the handler itself is changing combos, and closing the form clears the opener's
 * "ChildForm" link.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.Database.Upgrade.UpgradeScripts;
using CylaLia.ProcessForce.UI.Events.Base;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    using static CylaLia.ProcessForce.API.Tools.ItemUtils;
    using SAPbouiCOM=SAPbouiCOM;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind.Utils;
    using SAPbouiCOM;
    using System.Collections.Generic;
    using System.Linq;
    using CylaLia.Core.UI.Helpers;

    /// <summary>
    /// Handles item events only for forms of type "DORBEFEN_MOROpBind", where the user picks an
    /// operation, a direction and an item and edits the property conditions of that item.
    /// </summary>
    partial class ManufacturingOrderOperationBindEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Copies each table row into the order's property entry whose U_LineNum equals the row's
        /// U_LineNum, e.g. a row with U_LineNum 3 updates the entry with U_LineNum 3. Rows with no
        /// matching entry are skipped, and no entries are added or removed, so only existing
        /// properties change.
        /// </summary>
        private void SetValuesToProperties(SAPbouiCOM.DataTable dt, string FormUID)
        {
            var form = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "udo") as IManufacturingOrder;
            
            for (int i = 0; i< dt.Rows.Count; i++)
            {
                string strRtgCode = dt.GetValue("U_RtgCode", i);
                string strOprCode = dt.GetValue("U_OprCode", i);
                // Several columns are read but not written back.
                int intRtgOprCode = dt.GetValue("U_RtgOprCode", i);
                int intIOOprCode = dt.GetValue("U_IOOprCode", i);
                string strPrpCode = dt.GetValue("U_PrpCode", i);
                int intLineNum = dt.GetValue("U_LineNum", i);
                string strPrpConType = dt.GetValue("U_PrpConType", i);
                double dblPrpConValue = dt.GetValue("U_PrpConValue", i);
                double dblPrpConValueTo = dt.GetValue("U_PrpConValueTo", i);
                string strUnitOfMeasure = dt.GetValue("U_UnitOfMeasure", i);
                string strWordCode = dt.GetValue("U_WordCode", i);
                string strRemarks = dt.GetValue("U_Remarks", i);

                // Matching is by line number alone, so if several entries share a line number only
                // the first one found is updated.
                IManufacturingOrderRoutingOperationInputOutputProperties tmp = form.RoutingOperationInputOutputProperties.FirstOrDefault(p => p.U_LineNum == intLineNum);
                if (tmp != null)
                {
                    if (tmp.U_PrpCode != strPrpCode)
                    {
                        tmp.U_PrpCode = strPrpCode;
                    }
                    // The two-letter code from the table goes through the string overload below,
                    // so any unrecognised or empty code is stored as BT.
                    tmp.U_PrpConType = GetConditionType(strPrpConType);
                    tmp.U_PrpConValue = dblPrpConValue;
                    tmp.U_PrpConValueTo = dblPrpConValueTo;
                    tmp.U_UnitOfMeasure = strUnitOfMeasure;
                    tmp.U_WordCode = strWordCode;
                    tmp.U_Remarks = strRemarks;
                }
            }
        }

        /// <summary>
        /// Turns a condition code from the table into the enum, e.g. "GE" gives ConditionType.GE;
        /// any text outside the seven codes, including "", falls to the default and gives BT.
        /// </summary>
        private ConditionType GetConditionType(string type)
        {
            switch (type)
            {
                case "EQ":
                    return ConditionType.EQ;                    
                case "NE":
                    return ConditionType.NE;
                    
                case "GT":
                    return ConditionType.GT;
                    
                case "GE":
                    return ConditionType.GE;                    
                case "LT":
                    return ConditionType.LT;
                    
                    case "LE":
                    return ConditionType.LE;
                    
                case "BT":
                    return ConditionType.BT;

                default:
                    return ConditionType.BT;
            }
        }

        /// <summary>
        /// Reverse of the overload above, chosen by parameter type; an enum value outside the seven
        /// listed cases gives "".
        /// </summary>
        private string GetConditionType(ConditionType type)
        {
            switch (type)
            {
                case ConditionType.EQ:
                    return "EQ";                    
                case ConditionType.NE:
                    return "NE";
                    
                case ConditionType.GT:
                    return "GT";
                    
                case ConditionType.GE:
                    return "GE";                    
                case ConditionType.LT:
                    return "LT";
                    
                    case ConditionType.LE:
                    return "LE";
                    
                case ConditionType.BT:
                    return "BT";

                default:
                    return "";
            }

        }





        /// <summary>
        /// Handles three combos on the form: operation (OBPoprCbx), direction (OBDirCbx) and item
        /// (OBItmCbx), each writing the table back before changing what it shows.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // The internalSelection check means a combo change raised while this handler is
            // already updating the form is not handled a second time.
            if (itemEvent.ItemUID == "OBPoprCbx" && itemEvent.ItemChanged && !internalSelection)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    internalSelection = true;
                    // Freezing suspends redraw during the rebuild; the finally block unfreezes and
                    // resets the flag even if a step throws.
                    form.Freeze(true);
                    var orderUDO = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "udo") as IManufacturingOrder;

                    UserDataSource opr = form.DataSources.UserDataSources.Item("OBPoprUDS");
                    string strOpr = opr.Value.Trim();
                    string strDirection = form.DataSources.UserDataSources.Item("OBDirUDS").Value.Trim();
                    // Only "I" means input; any other value, including an empty one, is treated as
                    // output.
                    ItemDirection eIO = (strDirection == "I") ? ItemDirection.Input : ItemDirection.Output;
                    // The operation is matched by comparing U_RtgOprCode as text with the trimmed
                    // data-source value, e.g. a line with U_RtgOprCode 5 matches "5".
                    var records = from IManufacturingOrderRoutingOperationInputOutput p in orderUDO.RoutingOperationInputOutput
                                  where p.U_RtgOprCode.ToString() == strOpr && p.U_Direction == eIO
                                  select new { p.U_IOOprCode, p.U_ItemCode };
                    ComboBox oCombo = form.Items.Item("OBItmCbx").Specific;
                    // Empties the item combo before it is refilled for the new operation and
                    // direction.
                    UITools.ClearComboBox(oCombo, "0", "");
                    foreach (var rec in records)
                    {                        
                        // The combo value is the line's U_IOOprCode and the shown description is
                        // its item code; the item branch later reads this value back as the key of
                        // the selected item.
                        oCombo.ValidValues.Add(rec.U_IOOprCode.ToString(), rec.U_ItemCode);
                    }
                    // Selects the entry with value "0", the one passed to ClearComboBox, instead
                    // of any item from the list.
                    oCombo.SelectExclusive("0", BoSearchKey.psk_ByValue);
                    SAPbouiCOM.DataTable DT = form.DataSources.DataTables.Item("OBPprpDT");
                    
                    List<string> cols = new List<string>();
                    cols.Add("U_PrpCode");
                    cols.Add("U_RtgCode");
                    cols.Add("U_OprCode");
                    cols.Add("U_RtgOprCode");
                    cols.Add("U_IOOprCode");
                    // Writing back must come before the clear on the next line, or edits made to
                    // the previous item's rows would be lost.
                    SetValuesToProperties(DT, FormUID);
                    DT.Rows.Clear();
                }
                finally
                {
                    internalSelection = false;
                    form.Freeze(false);
                }
            }

            // Same steps as the operation branch, because a new direction also changes which
            // input/output lines belong in the item combo.
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "OBDirCbx" && !internalSelection)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    internalSelection = true;
                    var orderUDO = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "udo") as IManufacturingOrder;

                    UserDataSource opr = form.DataSources.UserDataSources.Item("OBPoprUDS");
                    string strOpr = opr.Value.Trim();
                    string strDirection = form.DataSources.UserDataSources.Item("OBDirUDS").Value.Trim();
                    ItemDirection eIO = (strDirection == "I") ? ItemDirection.Input : ItemDirection.Output;
                    var records = from IManufacturingOrderRoutingOperationInputOutput p in orderUDO.RoutingOperationInputOutput
                                  where p.U_RtgOprCode.ToString() == strOpr && p.U_Direction == eIO
                                  select new { p.U_IOOprCode, p.U_ItemCode };
                    ComboBox oCombo = form.Items.Item("OBItmCbx").Specific;
                    UITools.ClearComboBox(oCombo, "0", "");
                    foreach (var rec in records)
                    {                        
                        oCombo.ValidValues.Add(rec.U_IOOprCode.ToString(), rec.U_ItemCode);
                    }
                    oCombo.SelectExclusive("0", BoSearchKey.psk_ByValue);
                    SAPbouiCOM.DataTable DT = form.DataSources.DataTables.Item("OBPprpDT");
                    List<string> cols = new List<string>();
                    cols.Add("U_PrpCode");
                    cols.Add("U_RtgCode");
                    cols.Add("U_OprCode");
                    cols.Add("U_RtgOprCode");
                    cols.Add("U_IOOprCode");
                    SetValuesToProperties(DT, FormUID);
                    DT.Rows.Clear();                    
                }
                finally
                {
                    internalSelection = false;
                    form.Freeze(false);
                }

            }

            // On an item change, the rows of the previously shown item are saved and cleared
            // first, then the table is refilled for the new item.
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "OBItmCbx" && !internalSelection)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    internalSelection = true;
                    form.Freeze(true);
                    SAPbouiCOM.DataTable DT = form.DataSources.DataTables.Item("OBPprpDT");
                    List<string> cols = new List<string>();
                    cols.Add("U_PrpCode");
                    cols.Add("U_RtgCode");
                    cols.Add("U_OprCode");
                    cols.Add("U_RtgOprCode");
                    cols.Add("U_IOOprCode");
                    SetValuesToProperties(DT, FormUID);
                    DT.Rows.Clear();
                    UserDataSource opr = form.DataSources.UserDataSources.Item("OBPoprUDS");
                    string strOpr = opr.Value.Trim();
                    string strDirection = form.DataSources.UserDataSources.Item("OBDirUDS").Value.Trim();
                    UserDataSource itm = form.DataSources.UserDataSources.Item("OBItmUDS");
                    
                    // This is the U_IOOprCode that was stored as the combo value when the item
                    // list was built.
                    string strItmUID = itm.Value.Trim();
                    
                    // Passes the selected item key and the operation to SetValuesToDataTable so
                    // the table is reloaded for the new selection.
                    SetValuesToDataTable(DT, FormUID, strItmUID, strOpr);
                }
                finally
                {
                    internalSelection = false;
                    form.Freeze(false);
                }
            }

            // This runs without the internalSelection check and after the reload above, so names
            // are filled for the rows that were just loaded.
            if (itemEvent.ItemUID == "OBItmCbx" && itemEvent.ItemChanged)
            {
                SAPbouiCOM.DataTable Dt = itemEvent.CurrentForm.DataSources.DataTables.Item("OBPprpDT");
                FillWordCodesNames(Dt);
                FillPropertyNames(Dt);
            }


        }

        /// <summary>
        /// For each row with a non-empty U_WordCode, looks up the name through
        /// Technology.GetWordName, passing an empty first argument, and writes it to the WordName
        /// column; rows with an empty code are left as they are.
        /// </summary>
        public static void FillWordCodesNames(SAPbouiCOM.DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string WordCode = DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(WordCode))
                {
                    string WordName = Technology.GetWordName("", WordCode);
                    DT.SetValue("WordName", i, WordName);
                }
            }
        }

        /// <summary>
        /// Works like FillWordCodesNames, taking U_PrpCode, looking it up with
        /// Technology.GetIOPropertyName and writing the result to the PrpName column.
        /// </summary>
        public static void FillPropertyNames(SAPbouiCOM.DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string PropCode = DT.GetValue("U_PrpCode", i);
                if (!string.IsNullOrEmpty(PropCode))
                {
                    string PropName = Technology.GetIOPropertyName("", PropCode);

                    DT.SetValue("PrpName", i, PropName);
                }
            }
        }





        /// <summary>
        /// Nothing is done after the form loads.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// On close, reads the form ID stored in this form's "FatherUID" and clears the "ChildForm"
        /// value on that form, so the opener no longer points at a closed form.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var DataSources = itemEvent.CurrentForm.DataSources;
            var UserDataSources = DataSources.UserDataSources;
            var FatherUID = UserDataSources.Item("FatherUID");
            try
            {
                string ChildForm = FatherUID.Value.Trim();
                if (!string.IsNullOrEmpty(ChildForm))
                {
                    SAPbouiCOM.Form oChildForm = null;
                    
                    // Forms.Item throws when no open form has that ID, for example when the opener
                    // has already closed; the exception is swallowed so oChildForm stays null and
                    // nothing is cleared.
                    try
                    {
                        oChildForm = ConnectionHolder.Application.Forms.Item(ChildForm);
                    }
                    catch
                    {
                    }
                    if (oChildForm != null)
                    {
                        var tmpDataSources = oChildForm.DataSources;
                        var tmpUserDataSources = tmpDataSources.UserDataSources;
                        var tmpChildForm = tmpUserDataSources.Item("ChildForm");
                        tmpChildForm.Value = string.Empty;
                        // Releases the COM wrappers taken from the opener form once the value has
                        // been written.
                        Memory.ReleaseComObject(new object[] { tmpDataSources, tmpUserDataSources, tmpChildForm });
                    }
                }
            }
            finally
            {
                // Runs even when the lookup or clearing throws, so this form's data-source
                // wrappers are always released.
                Memory.ReleaseComObject(new object[] { DataSources, UserDataSources, FatherUID });
            }
                
        }
    }
}
