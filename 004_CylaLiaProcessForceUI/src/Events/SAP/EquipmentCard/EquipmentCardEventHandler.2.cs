/*
 * Adds extra controls to forms whose FormTypeEx is "60150", keeps them placed next to that form's
 * own items, and opens a linked master data form from one of them. OnFormLoadBefore merges the XML
 * form definition into the form and then lays out the added items, and OnFormResizeAfter repeats
 * the same layout each time the form is resized. OnItemPressedAfter reacts only to the MiCodeLnk
 * item and reads the code typed in MiCodeTbx. Every COM object these methods obtain is released in
 * finally blocks, with the form released last.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PostSharp.Patterns.Diagnostics;
using Form = SAPbouiCOM.Form;
using Items = SAPbouiCOM.Items;
using Item = SAPbouiCOM.Item;
using EditText = SAPbouiCOM.EditText;

namespace CylaLia.ProcessForce.UI.Events.SAP.EquipmentCard
{
    /// <summary>
    /// The attribute and HandleEvent both test the same form type string, so the two values must be
    /// changed together.
    /// </summary>
    [EnableEventAttribute("60150")]
    class EquipmentCardEventHandler : ApplicationItemEvent
    {
        public EquipmentCardEventHandler()
        {
        }

        /// <summary>
        /// Runs before the form is shown, so the added items already exist when the layout is set.
        /// Errors are rethrown to the caller, unlike in the resize handler.
        /// </summary>
        [Debug]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The XML definition must add every item looked up below by its string UID,
                    // because the layout code fetches them right after this call.
                    CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(form, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\EquipmentCard\\EquipmentCardForm.xml", "EquipmentCard");

                    Items frmItems = form.Items;
                    // Existing items whose positions and sizes serve as the anchors for the new
                    // items. refWhsLbl is fetched here and released in the finally block.
                    Item refMiCodeLbl = frmItems.Item("163");
                    Item refMiNameLbl = frmItems.Item("171");
                    Item refWhsLbl = frmItems.Item("164");
                    Item refAtnameLbl = frmItems.Item("172");

                    Item refMiCodeTbx = frmItems.Item("4");
                    Item refBplWhsCmb = frmItems.Item("44");

                    // The items added by the XML update; each is moved and resized below.
                    Item miCodeLbl = frmItems.Item("MiCodeLbl");
                    Item miCodeLnk = frmItems.Item("MiCodeLnk");
                    Item miCodeTbx = frmItems.Item("MiCodeTbx");
                    Item miNameLbl = frmItems.Item("MiNameLbl");
                    Item miNameTbx = frmItems.Item("MiNameTbx");
                    Item appTypeLbl = frmItems.Item("AppTypeLbl");
                    Item appTypeCmb = frmItems.Item("AppTypeCmb");

                    try
                    {
                        // Each offset is the label's Left minus its reference control's Left. For
                        // example, a label at 300 with a text box at 150 gives 150.
                        int refLeftMiPadding = refMiCodeLbl.Left - refMiCodeTbx.Left;
                        int refLeftAtPadding = refMiNameLbl.Left - refBplWhsCmb.Left;

                        int miLblWidth = refMiCodeLbl.Width;
                        int miTbxWidth = refMiNameLbl.Width;
                        int miLblHeight = refMiCodeLbl.Height;
                        int miTbxHeight = refMiNameLbl.Height;

                        // Each offset is added to the label's own Left, which gives 2 × label Left
                        // − control Left. With 300 and 150 that is 450, so the new column sits as
                        // far to the right of the reference label as the label sits to the right
                        // of its control.
                        int miLblLeft = refMiCodeLbl.Left + refLeftMiPadding;
                        int miTbxLeft = refMiNameLbl.Left + refLeftAtPadding;
                        int miRowTop = refMiNameLbl.Top;
                        int atRowTop = refAtnameLbl.Top;
                        // The third row keeps the same row spacing. If miRowTop is 50 and atRowTop
                        // is 65, the gap is 15 and back is 80.
                        int back = atRowTop + (atRowTop - miRowTop);

                        // Labels take the width and height of the item with UID 163, and text
                        // boxes and the combo take those of the item with UID 171.
                        miCodeLbl.Left = miLblLeft;
                        miCodeLbl.Top = miRowTop;
                        miCodeLbl.Width = miLblWidth;
                        miCodeLbl.Height = miLblHeight;

                        miCodeTbx.Left = miTbxLeft;
                        miCodeTbx.Top = miRowTop;
                        miCodeTbx.Width = miTbxWidth;
                        miCodeTbx.Height = miTbxHeight;
                        // The link button has a fixed size of 13 × 14 and sits 17 pixels left of
                        // the text box and 1 pixel higher, so it ends 4 pixels before the box.
                        miCodeLnk.Left = miTbxLeft - 17;
                        miCodeLnk.Top = miRowTop - 1;
                        miCodeLnk.Width = 13;
                        miCodeLnk.Height = 14;

                        // The second row uses atRowTop, and the app type row below it uses the
                        // extrapolated back value.
                        miNameLbl.Left = miLblLeft;
                        miNameLbl.Top = atRowTop;
                        miNameLbl.Width = miLblWidth;
                        miNameLbl.Height = miLblHeight;

                        miNameTbx.Left = miTbxLeft;
                        miNameTbx.Top = atRowTop;
                        miNameTbx.Width = miTbxWidth;
                        miNameTbx.Height = miTbxHeight;

                        appTypeLbl.Left = miLblLeft;
                        appTypeLbl.Top = back;
                        appTypeLbl.Width = miLblWidth;
                        appTypeLbl.Height = miLblHeight;

                        appTypeCmb.Left = miTbxLeft;
                        appTypeCmb.Top = back;
                        appTypeCmb.Width = miTbxWidth;
                        appTypeCmb.Height = miTbxHeight;
                    }
                    finally
                    {
                        // Items are released in reverse order of lookup, with the Items collection
                        // released after every item taken from it. This runs even when a property
                        // assignment throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(appTypeCmb);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(appTypeLbl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miNameTbx);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miNameLbl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miCodeTbx);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miCodeLnk);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miCodeLbl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refBplWhsCmb);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refMiCodeTbx);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refAtnameLbl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refWhsLbl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refMiNameLbl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refMiCodeLbl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frmItems);
                    }
                }
                finally
                {
                    // The outer finally releases the form after all its child objects, whether or
                    // not the update or layout succeeded.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                // Rethrows the original exception unchanged, so a failed load still reaches the
                // event dispatcher.
                throw;
            }
        }

        /// <summary>
        /// Opens the master data form for the code entered in MiCodeTbx when the MiCodeLnk item is
        /// pressed. A press on any other item only fetches and releases the form.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "MiCodeLnk")
                    {
                        Items frmItems = form.Items;
                        Item miCodeTbxItem = frmItems.Item("MiCodeTbx");
                        // The item's Specific object is cast to EditText to read its text value.
                        EditText miCodeTbx = miCodeTbxItem.Specific as EditText;
                        try
                        {
                            string miCode = miCodeTbx.Value;
                            // If the code is empty or null, nothing is opened. Returning here
                            // still runs both finally blocks, so all COM objects are released.
                            if (string.IsNullOrEmpty(miCode))
                                    return;

                            // Passes the code as the key, together with the form name
                            // "DORBEFEN_MainItem" and the object type otOitm.
                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", miCode, API.Core.ObjectTypes.otOitm, false);
                        }
                        finally
                        {
                            // Releases the EditText before the Item it came from, and the Item
                            // before the Items collection.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miCodeTbx);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miCodeTbxItem);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frmItems);
                        }
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Recomputes the same layout as OnFormLoadBefore after every resize, because the reference
        /// items may have moved. The two copies must stay in step when either one is changed.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The lookups and their order match the load handler, so the release list
                    // below mirrors it.
                    Items frmItems = form.Items;
                    Item refMiCodeLbl = frmItems.Item("163");
                    Item refMiNameLbl = frmItems.Item("171");
                    Item refWhsLbl = frmItems.Item("164");
                    Item refAtnameLbl = frmItems.Item("172");

                    Item refMiCodeTbx = frmItems.Item("4");
                    Item refBplWhsCmb = frmItems.Item("44");

                    Item miCodeLbl = frmItems.Item("MiCodeLbl");
                    Item miCodeLnk = frmItems.Item("MiCodeLnk");
                    Item miCodeTbx = frmItems.Item("MiCodeTbx");
                    Item miNameLbl = frmItems.Item("MiNameLbl");
                    Item miNameTbx = frmItems.Item("MiNameTbx");
                    Item appTypeLbl = frmItems.Item("AppTypeLbl");
                    Item appTypeCmb = frmItems.Item("AppTypeCmb");

                    try
                    {
                        // Same arithmetic as on load. Because the values are read from the current
                        // positions of the reference items, the new items follow them after each
                        // resize.
                        int refLeftMiPadding = refMiCodeLbl.Left - refMiCodeTbx.Left;
                        int refLeftAtPadding = refMiNameLbl.Left - refBplWhsCmb.Left;

                        int miLblWidth = refMiCodeLbl.Width;
                        int miTbxWidth = refMiNameLbl.Width;
                        int miLblHeight = refMiCodeLbl.Height;
                        int miTbxHeight = refMiNameLbl.Height;

                        int miLblLeft = refMiCodeLbl.Left + refLeftMiPadding;
                        int miTbxLeft = refMiNameLbl.Left + refLeftAtPadding;
                        int miRowTop = refMiNameLbl.Top;
                        int atRowTop = refAtnameLbl.Top;
                        // Same third row extrapolation as on load: the row gap is added once more
                        // to atRowTop.
                        int back = atRowTop + (atRowTop - miRowTop);

                        miCodeLbl.Left = miLblLeft;
                        miCodeLbl.Top = miRowTop;
                        miCodeLbl.Width = miLblWidth;
                        miCodeLbl.Height = miLblHeight;

                        miCodeTbx.Left = miTbxLeft;
                        miCodeTbx.Top = miRowTop;
                        miCodeTbx.Width = miTbxWidth;
                        miCodeTbx.Height = miTbxHeight;
                        miCodeLnk.Left = miTbxLeft - 17;
                        miCodeLnk.Top = miRowTop - 1;
                        miCodeLnk.Width = 13;
                        miCodeLnk.Height = 14;

                        miNameLbl.Left = miLblLeft;
                        miNameLbl.Top = atRowTop;
                        miNameLbl.Width = miLblWidth;
                        miNameLbl.Height = miLblHeight;

                        miNameTbx.Left = miTbxLeft;
                        miNameTbx.Top = atRowTop;
                        miNameTbx.Width = miTbxWidth;
                        miNameTbx.Height = miTbxHeight;

                        appTypeLbl.Left = miLblLeft;
                        appTypeLbl.Top = back;
                        appTypeLbl.Width = miLblWidth;
                        appTypeLbl.Height = miLblHeight;

                        appTypeCmb.Left = miTbxLeft;
                        appTypeCmb.Top = back;
                        appTypeCmb.Width = miTbxWidth;
                        appTypeCmb.Height = miTbxHeight;
                    }
                    finally
                    {
                        // Released in reverse order of lookup, as in the load handler.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(appTypeCmb);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(appTypeLbl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miNameTbx);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miNameLbl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miCodeTbx);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miCodeLnk);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miCodeLbl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refBplWhsCmb);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refMiCodeTbx);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refAtnameLbl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refWhsLbl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refMiNameLbl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refMiCodeLbl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frmItems);
                    }
                }
                finally
                {
                    // After the form is released, any exception raised here or in the layout is
                    // caught and discarded, so a failed resize layout does not reach the caller.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Accepts an event only when its FormTypeEx equals "60150", the value named in the class
        /// attribute.
        /// </summary>
        [Debug]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "60150");
        }
    }
}
