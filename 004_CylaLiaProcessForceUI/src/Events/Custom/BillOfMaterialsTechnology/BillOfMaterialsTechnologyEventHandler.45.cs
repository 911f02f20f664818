/*
 * Handles before-events for one form: a press reads the header item code and revision and either
 * opens a linked form or, in view or archive mode, enables the combo boxes behind certain tabs,
 * while a click can block a routing-grid flag or change an add or delete picture.
 * OnItemPressedBefore runs the link lookups itself and passes any other pressed item to
 * SetLinkedButonsEnable. Each enabling block in that method freezes the form, takes its COM items,
 * and releases them and unfreezes in a finally.
 */
using System;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Helpers;
using SAPbobsCOM;
using SAPbouiCOM;
using BoFormMode = SAPbouiCOM.BoFormMode;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reads both header values on every press, before checking which item was pressed, so
        /// fields "7" and "13" must exist and hold an edit text and a combo box even for presses
        /// that use neither.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            string itemCode = (oForm.Items.Item("7").Specific as EditText).Value.Trim();
            string revision = (oForm.Items.Item("13").Specific as ComboBox).Value.Trim();

            // The lookup result opens a master-data form only when it is non-empty, but the bubble
            // is cancelled either way, so the default link action never runs for this item.
            if (itemEvent.ItemUID.Equals("lnkButton"))
            {
                string bomTechnology = GetBomCode(itemCode, revision);
                if (!string.IsNullOrEmpty(bomTechnology)) FormOpener.OpenMasterDataForm("DORBEFEN_2", bomTechnology);
                SetBubbleEvent(false);
                return;
            }
            // Unlike lnkButton, the event still bubbles here, so default processing continues
            // after the item details open.
            if (itemEvent.ItemUID.Equals("lnkBOM"))
            {
                FormOpener.OpenItemDetails(itemCode);
                return;
            }

            // Reached only for items other than the two links; SetLinkedButonsEnable acts on tab
            // items alone and ignores the rest.
            SetLinkedButonsEnable(oForm, itemEvent);
        }
        /// <summary>
        /// Leaves the first lookup argument empty and uses only the item code and revision from the
        /// form header.
        /// </summary>
        private string GetBomCode(string Itemcode, string Revision)
        {
            return ItemUtils.Technology.GetBomCode(string.Empty, Itemcode, Revision);
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // On the routing grid, a click on either default-flag column in the last row is
            // cancelled. That row is the one whose index equals the size of the "@DORBEFEN_BOM11"
            // data source, so with 3 routings a click on row 3 is stopped while rows 1 and 2 still
            // respond.
            if (itemEvent.ItemUID == "Routings" && itemEvent.ColUID == "IsDefCol" && itemEvent.Row > 0 && itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11").Size == itemEvent.Row) SetBubbleEvent(false);

            // The same last-row rule for the second flag column; clicks on earlier rows, or on the
            // header where Row is 0 or below, are left alone.
            if (itemEvent.ItemUID == "Routings" && itemEvent.ColUID == "IsRUDfCol" && itemEvent.Row > 0 && itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11").Size == itemEvent.Row) SetBubbleEvent(false);

            // Each picture branch builds its image path from the process working directory, so a
            // working directory of C:\App gives C:\App\UI\Images\add2.bmp; the return stops the
            // remaining checks.
            if (itemEvent.ItemUID == "AddInPct")
            {
                (itemEvent.CurrentForm.Items.Item("AddInPct").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                return;
            }

            if (itemEvent.ItemUID == "AddOutPct")
            {
                (itemEvent.CurrentForm.Items.Item("AddOutPct").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                return;
            }

            // The delete pictures use del2.bmp in place of add2.bmp but follow the same path rule.
            if (itemEvent.ItemUID == "DelInPct")
            {
                (itemEvent.CurrentForm.Items.Item("DelInPct").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                return;
            }

            if (itemEvent.ItemUID == "DelOutPct")
            {
                (itemEvent.CurrentForm.Items.Item("DelOutPct").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                return;
            }
        }

        /// <summary>
        /// Asks for an existence check on the item code alone, with the first and third arguments
        /// empty and false as the flag.
        /// </summary>
        private bool IsItemBillOfMaterials(string itemCode)
        {
            return ItemUtils.Technology.BillOfMaterialExists(string.Empty, itemCode, string.Empty, false);
        }

        /// <summary>
        /// Each block applies only when the form is in archive or view mode and the pressed item
        /// matches its tab; in any other mode nothing is enabled.
        /// </summary>
        private void SetLinkedButonsEnable(Form oForm, PItemEvent itemEvent)
        {
            if (oForm.Mode == BoFormMode.fm_ARCHIVE_MODE || oForm.Mode == BoFormMode.fm_VIEW_MODE) if (itemEvent.ItemUID == "RtTab2")
                {
                    // Freezing before the changes and unfreezing in the finally means the form is
                    // not left frozen if enabling a combo throws.
                    oForm.Freeze(true);
                    Items items = oForm.Items;
                    Item comboRtg = items.Item("rtgOPCbx");
                    Item comboOp = items.Item("operOPCbx");

                    try
                    {
                        comboRtg.Enabled = true;
                        comboOp.Enabled = true;
                    }
                    finally { Memory.ReleaseComObject(comboOp, comboRtg, items); oForm.Freeze(false); }
                }

            // This tab enables three combos: routing, operation and resource.
            if (oForm.Mode == BoFormMode.fm_ARCHIVE_MODE || oForm.Mode == BoFormMode.fm_VIEW_MODE) if (itemEvent.ItemUID == "RtTab3")
                {
                    oForm.Freeze(true);
                    Items items = oForm.Items;
                    Item RtgCb = items.Item("rtgRPCbx");
                    Item OpeCb = items.Item("operRPCbx");
                    Item ResCb = items.Item("resRPCbx");

                    try
                    {
                        RtgCb.Enabled = true;
                        OpeCb.Enabled = true;
                        ResCb.Enabled = true;
                    }
                    finally { Memory.ReleaseComObject(ResCb, OpeCb, RtgCb, items); oForm.Freeze(false); }
                }

            // Only the routing combo is enabled for this tab.
            if (oForm.Mode == BoFormMode.fm_ARCHIVE_MODE || oForm.Mode == BoFormMode.fm_VIEW_MODE) if (itemEvent.ItemUID == "RtTab4")
                {
                    oForm.Freeze(true);
                    Items items = oForm.Items;
                    Item RtgCb = items.Item("rtgInCbx");

                    try
                    {
                        RtgCb.Enabled = true;
                    }
                    finally { Memory.ReleaseComObject(RtgCb, items); oForm.Freeze(false); }
                }

            if (oForm.Mode == BoFormMode.fm_ARCHIVE_MODE || oForm.Mode == BoFormMode.fm_VIEW_MODE) if (itemEvent.ItemUID == "OBTab1")
                {
                    oForm.Freeze(true);
                    Items items = oForm.Items;
                    Item RtgCb = items.Item("rtgOBCbx");
                    Item OpeCb = items.Item("oprOBCbx");

                    try
                    {
                        RtgCb.Enabled = true;
                        OpeCb.Enabled = true;
                    }
                    finally { Memory.ReleaseComObject(OpeCb, RtgCb, items); oForm.Freeze(false); }
                }

            // This tab enables four combos, and the finally releases all four together with the
            // Items collection.
            if (oForm.Mode == BoFormMode.fm_ARCHIVE_MODE || oForm.Mode == BoFormMode.fm_VIEW_MODE) if (itemEvent.ItemUID == "OBTab2")
                {
                    oForm.Freeze(true);
                    Items items = oForm.Items;
                    Item RtgCb = items.Item("rtgOBPCbx");
                    Item OpeCb = items.Item("OBPoprCbx");
                    Item DirCb = items.Item("OBDirCbx");
                    Item ItmCb = items.Item("OBItmCbx");

                    try
                    {
                        RtgCb.Enabled = true;
                        OpeCb.Enabled = true;
                        DirCb.Enabled = true;
                        ItmCb.Enabled = true;
                    }
                    finally { Memory.ReleaseComObject(ItmCb, DirCb, OpeCb, RtgCb, items); oForm.Freeze(false); }
                }

        }
    }
}
