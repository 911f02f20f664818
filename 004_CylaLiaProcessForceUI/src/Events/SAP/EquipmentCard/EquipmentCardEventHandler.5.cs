/*
 * Adds three field groups to form type "60150" and keeps them in place. The groups are a code
 * label, edit box and link button (MiCodeLbl, MiCodeTbx, MiCodeLnk), a name label and edit box,
 * and an app type label and combo box. Before the form loads, FormUpdater merges
 * EquipmentCardForm.xml into it, and the new items are then sized and placed relative to the
 * existing items "4", "44", "163", "171" and "172". The same calculation runs again after every
 * resize, reading the reference items' current positions. Pressing the link opens the master data
 * form for the code in MiCodeTbx.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.SAP.EquipmentCard
{
    using SAPbouiCOM;
    using CylaLia.Core.UI.Events;
    using Tools.FormUpdater.Engine;
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("60150")]
    internal class EquipmentCardEventHandler : ApplicationItemEvent
    {
        public EquipmentCardEventHandler() : base()
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // UpdateFormEx runs before any item is fetched; the MiCode, MiName and AppType
                // items looked up by UID below are expected to be on the form once it returns.
                FormUpdater.UpdateFormEx(form, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\EquipmentCard\\EquipmentCardForm.xml", "EquipmentCard");
                var items = form.Items;
                var serialNumberItem = items.Item("163");
                var serialNumberComboItem = items.Item("171");
                var itemItem = items.Item("164");
                var itemComboItem = items.Item("172");
                var serialNumberLabel = items.Item("4");
                var itemLabel = items.Item("44");
                var miCodeLabelItem = items.Item("MiCodeLbl");
                var miCodeLinkItem = items.Item("MiCodeLnk");
                var miCodeEditItem = items.Item("MiCodeTbx");
                var miNameLabelItem = items.Item("MiNameLbl");
                var miNameEditItem = items.Item("MiNameTbx");
                var appTypeLabelItem = items.Item("AppTypeLbl");
                var appTypeComboItem = items.Item("AppTypeCmb");

                try
                {
                    // The added block forms two further columns: each new item's left edge is a
                    // reference item's left edge plus the gap between that item and its label. For
                    // example, label "4" at 5 and item "163" at 125 give a distance of 120 and a
                    // label column at 245. Label "44" at 300 and combo "171" at 420 give 120 and
                    // an edit column at 540. Rows reuse the tops of "171" and "172"; with tops 20
                    // and 35 the step is 15, so the AppType row goes at 50.
                    var distance = serialNumberItem.Left - serialNumberLabel.Left;
                    var secondColmunDistance = serialNumberComboItem.Left - itemLabel.Left;
                    // Labels take the width and height of item "163", while the edit boxes and the
                    // combo take those of "171", so the new items match the sizes of the existing
                    // columns.
                    var width = serialNumberItem.Width;
                    var secondColumnWidth = serialNumberComboItem.Width;
                    var height = serialNumberItem.Height;
                    var secondColumnHeight = serialNumberComboItem.Height;
                    var miCodeLabelLeft = serialNumberItem.Left + distance;
                    var miCodeLeft = serialNumberComboItem.Left + secondColmunDistance;
                    var miCodeTop = serialNumberComboItem.Top;
                    var nameTop = itemComboItem.Top;
                    var heightTopDiff = nameTop - miCodeTop;
                    var appTypeTop = nameTop + heightTopDiff;

                    /* MiCode */
                    {
                        miCodeLabelItem.Left = miCodeLabelLeft;
                        miCodeLabelItem.Top = miCodeTop;
                        miCodeLabelItem.Width = width;
                        miCodeLabelItem.Height = height;

                        miCodeEditItem.Left = miCodeLeft;
                        miCodeEditItem.Top = miCodeTop;
                        miCodeEditItem.Width = secondColumnWidth;
                        miCodeEditItem.Height = secondColumnHeight;

                        // The link button is a fixed 13 by 14 box placed 17 to the left of the
                        // edit box and one unit higher. With the edit box at left 540 and top 20,
                        // it spans 523 to 536 at top 19, leaving a gap of 4 before the box.
                        miCodeLinkItem.Left = miCodeLeft - 17;
                        miCodeLinkItem.Top = miCodeTop - 1;
                        miCodeLinkItem.Width = 13;
                        miCodeLinkItem.Height = 14;
                    }

                    /* MiName */
                    {
                        miNameLabelItem.Left = miCodeLabelLeft;
                        miNameLabelItem.Top = nameTop;
                        miNameLabelItem.Width = width;
                        miNameLabelItem.Height = height;

                        miNameEditItem.Left = miCodeLeft;
                        miNameEditItem.Top = nameTop;
                        miNameEditItem.Width = secondColumnWidth;
                        miNameEditItem.Height = secondColumnHeight;
                    }

                    /* AppType */
                    {
                        appTypeLabelItem.Left = miCodeLabelLeft;
                        appTypeLabelItem.Top = appTypeTop;
                        appTypeLabelItem.Width = width;
                        appTypeLabelItem.Height = height;

                        appTypeComboItem.Left = miCodeLeft;
                        appTypeComboItem.Top = appTypeTop;
                        appTypeComboItem.Width = secondColumnWidth;
                        appTypeComboItem.Height = secondColumnHeight;
                    }
                }
                finally
                {
                    // Released in reverse order of fetching, down to the items collection; the
                    // form itself is released by the outer finally.
                    Memory.ReleaseComObject(appTypeComboItem);
                    Memory.ReleaseComObject(appTypeLabelItem);
                    Memory.ReleaseComObject(miNameEditItem);
                    Memory.ReleaseComObject(miNameLabelItem);
                    Memory.ReleaseComObject(miCodeEditItem);
                    Memory.ReleaseComObject(miCodeLinkItem);
                    Memory.ReleaseComObject(miCodeLabelItem);
                    Memory.ReleaseComObject(itemLabel);
                    Memory.ReleaseComObject(serialNumberLabel);
                    Memory.ReleaseComObject(itemComboItem);
                    Memory.ReleaseComObject(itemItem);
                    Memory.ReleaseComObject(serialNumberComboItem);
                    Memory.ReleaseComObject(serialNumberItem);
                    Memory.ReleaseComObject(items);
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Fires after any item press on this form type, but only a press on MiCodeLnk does
        /// anything.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) 
        {
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "MiCodeLnk")
                    {
                        var items = form.Items;
                        var miCodeEditItem = items.Item("MiCodeTbx");
                        var miCodeEditSpecific = miCodeEditItem.Specific as EditText;
                        try
                        {
                            // The code is read from the edit box's EditText rather than a data
                            // source, so it is whatever the box shows at the moment of the press.
                            var miCode = miCodeEditSpecific.Value;
                            // An empty code opens nothing. The early return still passes through
                            // both finally blocks, which release the edit item, the items
                            // collection and the form.
                            if (string.IsNullOrEmpty(miCode))
                                return;
                            // Opens the "DORBEFEN_MainItem" master data form for this code as
                            // object type MaintainableItem.
                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", miCode, ObjectTypes.MaintainableItem, false);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(miCodeEditSpecific);
                            Memory.ReleaseComObject(miCodeEditItem);
                            Memory.ReleaseComObject(items);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Repeats the layout of OnFormLoadBefore against the reference items' positions after the
        /// resize, so the added items follow any move or stretch of the existing ones. A change to
        /// one copy of this layout must be made in the other as well.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The catch at the end discards every exception, including a failed item lookup or
            // release. A resize therefore never reports an error, and the layout stays however far
            // it got.
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    var items = form.Items;
                    var serialNumberItem = items.Item("163");
                    var serialNumberComboItem = items.Item("171");
                    var itemItem = items.Item("164");
                    var itemComboItem = items.Item("172");
                    var serialNumberLabel = items.Item("4");
                    var itemLabel = items.Item("44");
                    var miCodeLabelItem = items.Item("MiCodeLbl");
                    var miCodeLinkItem = items.Item("MiCodeLnk");
                    var miCodeEditItem = items.Item("MiCodeTbx");
                    var miNameLabelItem = items.Item("MiNameLbl");
                    var miNameEditItem = items.Item("MiNameTbx");
                    var appTypeLabelItem = items.Item("AppTypeLbl");
                    var appTypeComboItem = items.Item("AppTypeCmb");

                    try
                    {
                        var distance = serialNumberItem.Left - serialNumberLabel.Left;
                        var secondColmunDistance = serialNumberComboItem.Left - itemLabel.Left;
                        var width = serialNumberItem.Width;
                        var secondColumnWidth = serialNumberComboItem.Width;
                        var height = serialNumberItem.Height;
                        var secondColumnHeight = serialNumberComboItem.Height;
                        var miCodeLabelLeft = serialNumberItem.Left + distance;
                        var miCodeLeft = serialNumberComboItem.Left + secondColmunDistance;
                        // Tops are read again after the resize, so the three added rows stay level
                        // with "171" and "172" and keep their spacing.
                        var miCodeTop = serialNumberComboItem.Top;
                        var nameTop = itemComboItem.Top;
                        var heightTopDiff = nameTop - miCodeTop;
                        var appTypeTop = nameTop + heightTopDiff;

                        /* MiCode */
                        {
                            miCodeLabelItem.Left = miCodeLabelLeft;
                            miCodeLabelItem.Top = miCodeTop;
                            miCodeLabelItem.Width = width;
                            miCodeLabelItem.Height = height;

                            miCodeEditItem.Left = miCodeLeft;
                            miCodeEditItem.Top = miCodeTop;
                            miCodeEditItem.Width = secondColumnWidth;
                            miCodeEditItem.Height = secondColumnHeight;

                            miCodeLinkItem.Left = miCodeLeft - 17;
                            miCodeLinkItem.Top = miCodeTop - 1;
                            miCodeLinkItem.Width = 13;
                            miCodeLinkItem.Height = 14;
                        }

                        /* MiName */
                        {
                            miNameLabelItem.Left = miCodeLabelLeft;
                            miNameLabelItem.Top = nameTop;
                            miNameLabelItem.Width = width;
                            miNameLabelItem.Height = height;

                            miNameEditItem.Left = miCodeLeft;
                            miNameEditItem.Top = nameTop;
                            miNameEditItem.Width = secondColumnWidth;
                            miNameEditItem.Height = secondColumnHeight;
                        }

                        /* AppType */
                        {
                            appTypeLabelItem.Left = miCodeLabelLeft;
                            appTypeLabelItem.Top = appTypeTop;
                            appTypeLabelItem.Width = width;
                            appTypeLabelItem.Height = height;

                            appTypeComboItem.Left = miCodeLeft;
                            appTypeComboItem.Top = appTypeTop;
                            appTypeComboItem.Width = secondColumnWidth;
                            appTypeComboItem.Height = secondColumnHeight;
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(appTypeComboItem);
                        Memory.ReleaseComObject(appTypeLabelItem);
                        Memory.ReleaseComObject(miNameEditItem);
                        Memory.ReleaseComObject(miNameLabelItem);
                        Memory.ReleaseComObject(miCodeEditItem);
                        Memory.ReleaseComObject(miCodeLinkItem);
                        Memory.ReleaseComObject(miCodeLabelItem);
                        Memory.ReleaseComObject(itemLabel);
                        Memory.ReleaseComObject(serialNumberLabel);
                        Memory.ReleaseComObject(itemComboItem);
                        Memory.ReleaseComObject(itemItem);
                        Memory.ReleaseComObject(serialNumberComboItem);
                        Memory.ReleaseComObject(serialNumberItem);
                        Memory.ReleaseComObject(items);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch 
            { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only item events from form type "60150" reach the overrides above.
            return itemEvent.FormTypeEx == "60150";
        }
    }
}
