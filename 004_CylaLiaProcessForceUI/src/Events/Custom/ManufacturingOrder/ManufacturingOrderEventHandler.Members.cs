using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Enumerators;
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderEventHandler
    {
        /// <summary>Set when the form's OK/Add/Update button is clicked; while set, the parent order selector does not open.</summary>
        private bool updateClickAfterParentCflGuard;
    }
}

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderEventHandler
    {
        /// <summary>Empties a status combo box before its allowed values are added again.</summary>
        private static void ClearComboBox(ComboBox comboBox)
        {
            UITools.ClearComboBox(comboBox);
        }
    }
}

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    // The handler's state that its pieces .BeforeEvents and .OperationEnabling read and write, and the object factory .PressedAndStatus calls, which no file of the first commit declares.
    internal partial class ManufacturingOrderEventHandler
    {
        /// <summary>Set while the attachments' display button clicks the attachment cell, so that press is let through.</summary>
        private bool isDisplayAttachment;
        /// <summary>The form's mode and the order's stored status when its OK/Add/Update button was pressed.</summary>
        private BoFormMode previousFormMode;
        private ManufacturingOrderStatus prevoiusMorStatus;
        /// <summary>The order's status before the status combo box changes it.</summary>
        private ManufacturingOrderStatus previousStatus;
        /// <summary>The co-product/scrap issue type cell last read (row, matrix, value) and whether it was read.</summary>
        private int rowNumber;
        private bool changed;
        private string previousItemUID;
        private string comboValue;
        /// <summary>The form's mode before a key in the remarks or journal entry field.</summary>
        private BoFormMode modeBeforeKeyPassedAtRemarks;

        /// <summary>The handler's object factory: a new manufacturing order (the object of the handler's screen).</summary>
        private static class UDOFactory
        {
            internal static object CreateDocument()
            {
                return UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            }
        }
    }
}

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    // The pick in a data selector that the order's choose-from-list handler (.OnChooseFromListBefore) opens through
    // DataSelectorForm.OpenForm: no file of the first commit handles it (.14 and .6.3 take only the
    // revision selector of item 59, the other overload), and LoadSalesOrdersToMor (.PickingAndSequences) had no caller.
    internal partial class ManufacturingOrderEventHandler
    {
        /// <summary>
        /// The sales order lines picked (CFL_15) go onto the order's sales order lines from the row the
        /// list was opened on; the order picked in the parent list (ParentMorCfl) becomes the parent; the
        /// machine picked (Machines) goes into the machine cell of the resource line the list was opened on.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.Type != "CFL_15" && evargs.Type != "ParentMorCfl" && evargs.Type != "Machines") return;
            Form form = ConnectionHolder.Application.Forms.Item(FormUID);
            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
            var picked = evargs.Values.First().Value;
            if (evargs.Type == "Machines")
            {
                form.DataSources.DataTables.Item("OprRscGrdDT").SetValue("U_MachineCode", evargs.Row, picked["U_RscCode"]);
                return;
            }
            IManufacturingOrder udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
            (udo as UIUDOBean).LoadFromForm(form);
            if (evargs.Type == "CFL_15")
                LoadSalesOrdersToMor(udo, evargs);
            else
            {
                udo.U_ParentMorDocEntry = Convert.ToInt32(picked["DocEntry"]);
                udo.U_ParentMorDocNum = Convert.ToInt32(picked["DocNum"]);
                form.DataSources.UserDataSources.Item("parentUDS").Value = udo.U_ParentMorDocNum.ToString();
            }
            (udo as UIUDOBean).LoadToForm(form);
        }
    }
}

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    // The header item's list (CFL_Item on item 11) and the lines' (CFL_LinItem on the item column of the four line
    // matrices), handled as the other screens' built handlers handle their picks.
    internal partial class ManufacturingOrderEventHandler
    {
        /// <summary>
        /// The item picked for the order, or for a line, is set on the order read from the form, cleared first so that a
        /// pick is always a change, and the order, with what its item gives it (name, revision, bill and lines), or the
        /// lines, with what the item gives the line (as a bill's line of its kind takes it), are written back.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var cfl = itemEvent.CFL_Event;
            if ((cfl.ChooseFromListUID != "CFL_Item" && cfl.ChooseFromListUID != "CFL_LinItem") || cfl.SelectedObjects == null || cfl.SelectedObjects.Rows.Count == 0)
                return;
            Form form = itemEvent.CurrentForm;
            var order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
            ((UIUDOBean)order).LoadFromForm(form, true);
            if (cfl.ChooseFromListUID == "CFL_LinItem")
            {
                var lines = new IManufacturingOrderComponent[] { order.Items, order.Coproducts, order.Scraps, order.Phantoms }[Array.IndexOf(new[] { "Items", "CoProducts", "Scraps", "Phantoms" }, itemEvent.ItemUID)];
                lines.SetCurrentLine(itemEvent.Row - 1);
                lines.U_ItemCode = string.Empty;
                lines.U_ItemCode = cfl.SelectedObjects.GetValue("ItemCode", 0);
                ((UIUDOBean)order).LoadToForm(form, itemEvent.ItemUID);
                API.Documents.ManufacturingOrder.ManufacturingOrder.UIRefreshRevisionCombobox(form);
                return;
            }
            order.U_ItemCode = string.Empty;
            order.U_ItemCode = cfl.SelectedObjects.GetValue("ItemCode", 0);
            ((UIUDOBean)order).LoadToForm(form);
            API.Documents.ManufacturingOrder.ManufacturingOrder.UIRefreshRevisionCombobox(form);
        }
    }
}

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    // The revision column (col_10) of the line matrices offers the revisions of all their lines' items (the client's combo
    // column holds one list for its rows): a line keeps to its own item's, as the lines' revision lists (.OnChooseFromListBefore) offer them.
    internal partial class ManufacturingOrderEventHandler
    {
        /// <summary>A revision picked for a line that is not one of its item's is not taken: the line keeps the one it had.</summary>
        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ColUID != "col_10" || Array.IndexOf(new[] { "Items", "CoProducts", "Scraps", "Phantoms" }, itemEvent.ItemUID) < 0)
                return;
            var matrix = (Matrix)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
            string itemCode = ((EditText)matrix.GetCellSpecific("col_1", itemEvent.Row)).Value.Trim();
            string revision = ((ComboBox)matrix.GetCellSpecific("col_10", itemEvent.Row)).Value.Trim();
            if (API.Tools.ItemUtils.ItemDetails.GetListOfRevisonsForItem(string.Empty, itemCode).ContainsKey(revision))
                return;
            DBDataSource lines = itemEvent.CurrentForm.DataSources.DBDataSources.Item(matrix.Columns.Item("col_10").DataBind.TableName);
            matrix.SetCellWithoutValidation(itemEvent.Row, "col_10", lines.GetValue("U_Revision", itemEvent.Row - 1).Trim());
            ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RevValidationRevisionNotExists", itemCode, revision), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
        }
    }
}
