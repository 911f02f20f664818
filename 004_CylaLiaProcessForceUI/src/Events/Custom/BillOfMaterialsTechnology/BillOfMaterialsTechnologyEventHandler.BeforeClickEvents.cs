/*
 * Runs before SAP Business One item-press and click events on the bill-of-materials technology
 * form, and cancels the event where a rule fails. Pressing item "1" in update mode loads the form
 * into a bill-of-materials document. It then groups the filled routing input/output rows by item
 * type and base line, and checks each group's ratio and quantity totals against the component's
 * full quantity, which comes from GetFullQuantityOfMOComponent. Link buttons open related forms,
 * and in archive or view mode certain tabs re-enable their combo boxes inside a frozen form. Click
 * events block the routing checkboxes on one matrix row and swap add/delete picture images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The branches are exclusive, and the first matching item UID decides the outcome; only
        /// the item "1" checks and "lnkButton" can stop the event from bubbling.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // Both values are read for every pressed item, before branching, so the form must
            // contain items "7" and "13" as an EditText and a ComboBox for any press to be
            // handled.
            var itemCodeEt = (form.Items.Item("7").Specific as EditText).Value.Trim();
            var revisionCb = (form.Items.Item("13").Specific as ComboBox).Value.Trim();
            // Validation runs only for item "1" in update mode; in add or other modes the press
            // passes through unchecked.
            if (itemEvent.ItemUID.Equals("1") && form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials);
                bom.LoadFromForm(form);
                IList<IGrouping<string, IBillOfMaterialRoutingOperationInputOutput>> routingsOperationGroups = bom.RoutingsOperationInputOutput.Where(q => (q as BillOfMaterialRoutingOperationInputOutput).IsRowFilled()
                    ).GroupBy(x => x.U_ItemType.ToString() + x.U_BaseLine.ToString()).ToList();
                for (int i = 0; i < routingsOperationGroups.Count; i++)
                {
                    // Ratios in a group must total between 0.99 and 1.01, e.g. 0.5 + 0.495 = 0.995
                    // passes while 0.5 + 0.48 = 0.98 fails.
                    if (routingsOperationGroups[i].Sum(x => x.U_Ratio) < 0.99
                        ||
                        routingsOperationGroups[i].Sum(x => x.U_Ratio) > 1.01
                        )
                    {
                        // The first row of the failing group supplies the item code, type and base
                        // line shown in the translated message.
                        var row = routingsOperationGroups[i].First();
                        ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_SumIsNotEqual2", row.U_ItemCode, row.U_ItemType, row.U_BaseLine)
                            , BoMessageTime.bmt_Medium,
                            true);
                        // Cancelling the bubble stops SAP from processing the press, and the
                        // return means only the first failing group is reported.
                        SetBubbleEvent(false);
                        return;
                    }
                    // The full quantity comes from the base document line the group points at;
                    // when no such line exists it is 0, so any nonzero quantity total then fails
                    // the check below.
                    double fullQuantity = GetFullQuantityOfMOComponent(bom,
                        routingsOperationGroups[i].First().U_ItemType.ToString(),
                        routingsOperationGroups[i].First().U_BaseLine);
                    // Quantities must total within 1% of the full quantity, e.g. for 200 the
                    // accepted range is 198 to 202.
                    if (
                        (
                        routingsOperationGroups[i].Sum(x => x.U_Quantity) < fullQuantity * 0.99
                        || routingsOperationGroups[i].Sum(x => x.U_Quantity) > fullQuantity * 1.01)
                        )
                    {
                        var row = routingsOperationGroups[i].First();
                        ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QtyIsNotEqual2", row.U_ItemCode, row.U_ItemType, row.U_BaseLine)
                            , BoMessageTime.bmt_Medium,
                            true);
                        SetBubbleEvent(false);
                        return;
                    }
                }
            }
            else if (itemEvent.ItemUID.Equals("lnkButton"))
            {
                // The code is looked up by item code and revision; when none is found no form
                // opens, but the press is still cancelled.
                string bomCode = GetBomCode(itemCodeEt, revisionCb);
                if (!string.IsNullOrEmpty(bomCode))
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, ObjectTypes.BillOfMaterials);
                SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("lnkBOM"))
            {
                // Opens item details for the entered item code and lets the press continue to SAP.
                API.UI.FormOpener.OpenItemDetails(itemCodeEt);
            }
            else
            {
                // In archive or view mode, pressing one of the listed tabs enables that tab's
                // combo boxes so they can be used there; each handled tab returns at once.
                if (form.Mode == BoFormMode.fm_ARCHIVE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
                {
                    if (itemEvent.ItemUID == "RtTab2")
                    {
                        // Freezing suppresses redraws while several items change, and the finally
                        // block unfreezes and releases the COM references even if enabling throws.
                        form.Freeze(true);
                        Items form_Items = form.Items;
                        Item rtgOPCbx_Item = form.Items.Item("rtgOPCbx");
                        Item operOPCbx_Item = form.Items.Item("operOPCbx");
                        try
                        {
                            rtgOPCbx_Item.Enabled = true;
                            operOPCbx_Item.Enabled = true;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(operOPCbx_Item, rtgOPCbx_Item, form_Items);
                            form.Freeze(false);
                        }
                        return;
                    }
                }

                if (form.Mode == BoFormMode.fm_ARCHIVE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
                {
                    if (itemEvent.ItemUID == "RtTab3")
                    {
                        // Same pattern as the routing tab above, enabling the three combo boxes of
                        // this tab.
                        form.Freeze(true);
                        Items form_Items = form.Items;
                        Item rtgRPCbx_Item = form.Items.Item("rtgRPCbx");
                        Item operRPCbx_Item = form.Items.Item("operRPCbx");
                        Item resRPCbx_Item = form.Items.Item("resRPCbx");
                        try
                        {
                            rtgRPCbx_Item.Enabled = true;
                            operRPCbx_Item.Enabled = true;
                            resRPCbx_Item.Enabled = true;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(resRPCbx_Item, operRPCbx_Item, rtgRPCbx_Item, form_Items);
                            form.Freeze(false);
                        }
                        return;
                    }
                }

                if (form.Mode == BoFormMode.fm_ARCHIVE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
                {
                    if (itemEvent.ItemUID == "RtTab4")
                    {
                        // Only one combo box is enabled for this tab.
                        form.Freeze(true);
                        Items form_Items = form.Items;
                        Item rtgInCbx_Item = form.Items.Item("rtgInCbx");
                        try
                        {
                            rtgInCbx_Item.Enabled = true;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(rtgInCbx_Item, form_Items);
                            form.Freeze(false);
                        }
                        return;
                    }
                }

                if (form.Mode == BoFormMode.fm_ARCHIVE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
                {
                    if (itemEvent.ItemUID == "OBTab1")
                    {
                        form.Freeze(true);
                        Items form_Items = form.Items;
                        Item rtgOBCbx_Item = form.Items.Item("rtgOBCbx");
                        Item oprOBCbx_Item = form.Items.Item("oprOBCbx");
                        try
                        {
                            rtgOBCbx_Item.Enabled = true;
                            oprOBCbx_Item.Enabled = true;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(oprOBCbx_Item, rtgOBCbx_Item, form_Items);
                            form.Freeze(false);
                        }
                        return;
                    }
                }

                if (form.Mode == BoFormMode.fm_ARCHIVE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
                {
                    if (itemEvent.ItemUID == "OBTab2")
                    {
                        // This tab enables four combo boxes, all released together in reverse
                        // order of retrieval.
                        form.Freeze(true);
                        Items form_Items = form.Items;
                        Item rtgOBPCbx_Item = form.Items.Item("rtgOBPCbx");
                        Item OBPoprCbx_Item = form.Items.Item("OBPoprCbx");
                        Item OBDirCbx_Item = form.Items.Item("OBDirCbx");
                        Item OBItmCbx_Item = form.Items.Item("OBItmCbx");
                        try
                        {
                            rtgOBPCbx_Item.Enabled = true;
                            OBPoprCbx_Item.Enabled = true;
                            OBDirCbx_Item.Enabled = true;
                            OBItmCbx_Item.Enabled = true;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(OBItmCbx_Item, OBDirCbx_Item, OBPoprCbx_Item, rtgOBPCbx_Item, form_Items);
                            form.Freeze(false);
                        }
                        return;
                    }
                }
            }
        }
        public static double GetFullQuantityOfMOComponent(IBillOfMaterial udo, string itemType, int baseLine)
        {
            switch (itemType)
            {
                case "IT":
                case "Item":
                    {
                        if (udo.Items.Any(x => x.U_LineNum == baseLine))
                        {
                            return udo.Items.First(x => x.U_LineNum == baseLine).U_Result;
                        }
                        break;
                    }
                case "CP":
                case "Cooproduct":
                    {
                        if (udo.CoProducts.Any(x => x.U_LineNum == baseLine))
                        {
                            return udo.CoProducts.First(x => x.U_LineNum == baseLine).U_Result;
                        }
                        break;
                    }
                case "SC":
                case "Scrap":
                    {
                        if (udo.Scraps.Any(x => x.U_LineNum == baseLine))
                        {
                            return udo.Scraps.First(x => x.U_LineNum == baseLine).U_Result;
                        }
                        break;
                    }
                case "PH":
                case "Phantom":
                    {
                        if (udo.Phantoms.Any(x => x.U_LineNum == baseLine))
                        {
                            return udo.Phantoms.First(x => x.U_LineNum == baseLine).U_Result;
                        }
                        break;
                    }
            }
            return 0;
        }
        /// <summary>
        /// Delegates the lookup with an empty first argument, using the item code and revision read
        /// from the form.
        /// </summary>
        private string GetBomCode(string Itemcode, string Revision)
        {
            return API.Tools.ItemUtils.Technology.GetBomCode(string.Empty, Itemcode, Revision);
        }
        /// <summary>
        /// Checks existence by item code alone, passing empty strings for the other two arguments.
        /// </summary>
        private bool IsItemBillOfMaterials(string itemCode)
        {
            return API.Tools.ItemUtils.Technology.BillOfMaterialExists(string.Empty, itemCode, string.Empty);
        }

        /// <summary>
        /// Runs before a click, and can cancel clicks on routing default columns or swap button
        /// images.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Routings" && itemEvent.ColUID == "IsDefCol")
            {
                // A click is cancelled only when the row number is positive and equals the record
                // count of @DORBEFEN_BOM11, e.g. with 3 records a click on row 3 is blocked but
                // row 2 is allowed.
                if (itemEvent.Row > 0 && itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11").Size == itemEvent.Row)
                {
                    SetBubbleEvent(false);
                }
            }
            // The same row rule applies to the second default column of the routings matrix.
            if (itemEvent.ItemUID == "Routings" && itemEvent.ColUID == "IsRUDfCol")
            {
                if (itemEvent.Row > 0 && itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11").Size == itemEvent.Row)
                {
                    SetBubbleEvent(false);
                }
            }


            // The image path is resolved against the process's current directory, so it depends on
            // where the add-on was started; the return skips the other picture checks.
            if (itemEvent.ItemUID == "AddInPct")
            {
                (itemEvent.CurrentForm.Items.Item("AddInPct").Specific as PictureBox).Picture = System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                return;
            }

            if (itemEvent.ItemUID == "AddOutPct")
            {
                (itemEvent.CurrentForm.Items.Item("AddOutPct").Specific as PictureBox).Picture = System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                return;
            }

            // Delete buttons get the del2 image in the same way the add buttons get add2.
            if (itemEvent.ItemUID == "DelInPct")
            {
                (itemEvent.CurrentForm.Items.Item("DelInPct").Specific as PictureBox).Picture = System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                return;
            }

            if (itemEvent.ItemUID == "DelOutPct")
            {
                (itemEvent.CurrentForm.Items.Item("DelOutPct").Specific as PictureBox).Picture = System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                return;
            }
        }
    }
}
