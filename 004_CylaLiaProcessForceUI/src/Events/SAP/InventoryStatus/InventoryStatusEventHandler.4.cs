/*
 * Adds behaviour to forms whose FormTypeEx is "154", and ignores every other form. Pressing item
 * "12" reads the "atp", "atpqty", "itemCode" and "revisionCode" values stored under key "139" in
 * FormDataHolder. From them it picks a bill of materials to open, and cancels the standard action
 * only when one is opened. Closing the form, or clicking item "1", sets both flags under "139"
 * back to false. Link presses in "CustomMtx" open a manufacturing order, a warehouse, or the link
 * of a hidden matrix. Two item events reload ControlReplaceManager, and each COM object taken from
 * the form is released in a finally block.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus
{
    /// <summary>
    /// The attribute registers the handler for form type "154", and HandleEvent below applies the
    /// same filter.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("154")]
    class InventoryStatusEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        /// <summary>
        /// Clears both flags once the form has closed, so a later press of item "12" falls into the
        /// branch where "atp" is false.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            FormDataHolder.SetResource("139", "atp", false);
            FormDataHolder.SetResource("139", "atpqty", false);
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Repeats the form-type check from HandleEvent and clears the flags only when item "1"
            // is clicked.
            if (itemEvent.FormTypeEx.Equals("154") && itemEvent.ItemUID.Equals("1"))
            {
                FormDataHolder.SetResource("139", "atp", false);
                FormDataHolder.SetResource("139", "atpqty", false);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // After a new value is chosen in combo "540000059", the replaced controls are
            // reloaded, and the form reference is released even if Load throws.
            if (itemEvent.ItemUID == "540000059")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    ControlReplaceManager.Load(form);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            // SetBubbleEvent(false) stops the standard link handling for these columns, so only
            // the custom action below runs.
            if (itemEvent.ItemUID == "CustomMtx")
            {

                if (itemEvent.ColUID == "MorNo" | itemEvent.ColUID == "10000001")
                {
                    Form form = itemEvent.CurrentForm;
                    var items = form.Items;
                    DataSource dataSources = form.DataSources;
                    DataTables dataTables = dataSources.DataTables;
                    DataTable dt = dataTables.Item("Data");
                    try
                    {
                        // Freezing hides the visibility swap from the user; the finally block
                        // always unfreezes the form.
                        form.Freeze(true);
                        SetBubbleEvent(false);
                        try
                        {
                            // The linked cell of "CustomMtx" is forwarded to the same row and
                            // column "10000001" of matrix "10000054". That matrix is briefly made
                            // visible, since it is hidden the rest of the time, and its link is
                            // clicked; then the visibility of both items is restored.
                            if (itemEvent.ColUID == "10000001")
                            {
                                var item1 = items.Item("10000054");
                                Item cip = items.Item("CustomMtx");
                                cip.Visible = false;
                                item1.Visible = true;
                                ((item1.Specific as Matrix).Columns.Item("10000001").Cells.Item(itemEvent.Row) as Cell).Click(BoCellClickType.ct_Linked);
                                item1.Visible = false;
                                cip.Visible = true;
                                return;
                            }

                            // Matrix rows count from 1 and DataTable rows from 0, so matrix row 3
                            // reads row 2 of "Data".
                            dynamic gid = dt.GetValue("MorId", itemEvent.Row - 1).ToString();

                            // An empty "MorId" opens nothing, and the standard link stays
                            // cancelled.
                            if (!string.IsNullOrEmpty(gid))
                            {
                                FormOpener.OpenDocumentForm("DORBEFEN_6", gid, ObjectTypes.ManufacturingOrder);
                            }
                        }
                        catch
                        {
                            // Any exception ends the handler silently; the outer finally still
                            // unfreezes the form and releases the COM objects.
                            return;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                        // Releases the objects in reverse order of acquisition, with the form
                        // released last.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }

                }
                else
                if (itemEvent.ColUID == "1810000029")
                {
                    // The warehouse column holds the value shown in the grid. That value is turned
                    // into a code before the standard warehouse form is opened.
                    Form form = itemEvent.CurrentForm;
                    DataSource dataSources = form.DataSources;
                    DataTables dataTables = dataSources.DataTables;
                    DataTable dt = dataTables.Item("Data");
                    try
                    {
                        SetBubbleEvent(false);
                        try
                        {
                            string warehouse = dt.GetValue("1810000029", itemEvent.Row - 1).ToString();
                            // Passes the table "OWHS", the columns "WhsCode" and "WhsName", and
                            // the cell value, and uses the returned string as the key for the
                            // form.
                            var whscode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "OWHS", "WhsCode", "WhsName", warehouse);
                            // When the lookup returns null or an empty string, no form opens, but
                            // the default link remains cancelled.
                            if (!string.IsNullOrEmpty(whscode))
                                CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Warehouses, "", whscode);
                        }
                        catch
                        {
                            return;
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }

                }
            }

        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The branch is chosen in priority order: "atpqty" true first, then "atp" null or
            // false, then "atp" true. In each branch the standard press is cancelled only when a
            // bill of materials exists and is opened.
            if (itemEvent.ItemUID.Equals("12"))
            {
                dynamic atp = FormDataHolder.GetResource("139", "atp");
                dynamic atpqty = FormDataHolder.GetResource("139", "atpqty");

                if (atpqty != null && atpqty == true)
                {
                    dynamic itemCode = FormDataHolder.GetResource("139", "itemCode");
                    dynamic revisionCode = FormDataHolder.GetResource("139", "revisionCode");

                    // When a revision code is empty, it is replaced by the item's default revision
                    // before the BOM code is looked up.
                    string bomcode = "";
                    if (Technology.BillOfMaterialExists("", itemCode, revisionCode))
                    {
                        if (string.IsNullOrEmpty(revisionCode))
                        {
                            bomcode = Technology.GetBomCode("", itemCode, ItemDetails.GetDefaultRevision("", itemCode).Code);
                        }
                        else
                        {
                            bomcode = Technology.GetBomCode("", itemCode, revisionCode);
                        }

                        FormOpener.OpenMasterDataForm("DORBEFEN_2", bomcode, ObjectTypes.BillOfMaterial);
                        SetBubbleEvent(false);
                    }
                }
                else if (atp == null || atp == false)
                {
                    Form form = itemEvent.CurrentForm;
                    // Takes the item code from edit text "5" and the revision from data stored
                    // under this form's own UniqueID rather than under "139".
                    string item1 = (form.Items.Item("5").Specific as EditText).Value;
                    dynamic item2 = FormDataHolder.GetResource(form.UniqueID, "revision");
                    if (Technology.BillOfMaterialExists("", item1, item2))
                    {
                        string bomcode;
                        if (string.IsNullOrEmpty(item2))
                        {
                            bomcode = Technology.GetBomCode("", item1, ItemDetails.GetDefaultRevision("", item1).Code);
                        }
                        else
                        {
                            bomcode = Technology.GetBomCode("", item1, item2);
                        }

                        FormOpener.OpenMasterDataForm("DORBEFEN_2", bomcode, ObjectTypes.BillOfMaterial);
                        SetBubbleEvent(false);
                    }
                }
                else if (atp == true)
                {
                    dynamic itemCode = FormDataHolder.GetResource("139", "itemCode");
                    dynamic revisionCode = FormDataHolder.GetResource("139", "revisionCode");

                    // Existence is checked with the empty revision; only after that is the default
                    // revision put in for opening the form.
                    if (revisionCode == null || string.IsNullOrEmpty(revisionCode))
                    {
                        if (Technology.BillOfMaterialExists("", itemCode, revisionCode))
                        {
                            revisionCode = ItemDetails.GetDefaultRevision("", itemCode).Code;
                            FormOpener.OpenBillOfMaterials(itemCode, revisionCode);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (Technology.BillOfMaterialExists("", itemCode, revisionCode))
                    {
                        // This branch opens the form through OpenBillOfMaterials by item and
                        // revision, not by BOM code as in the other branches.
                        FormOpener.OpenBillOfMaterials(itemCode, revisionCode);
                        SetBubbleEvent(false);
                    }
                }

            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {

            // Pressing item "10000055" reloads the replaced controls, just as a selection in combo
            // "540000059" does.
            if (itemEvent.ItemUID == "10000055")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    ControlReplaceManager.Load(form);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for FormTypeEx "154", so this handler receives no events from any
            // other form.
            return (itemEvent.FormTypeEx == "154");
        }
    }
}
