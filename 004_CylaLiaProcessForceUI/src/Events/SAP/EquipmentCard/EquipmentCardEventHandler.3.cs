/*
 * Adds a group of extra controls to the form of type 60150 and opens a related master-data form
 * from one of them. On load, the form is first merged with an XML layout file. The seven custom
 * items (MiCodeLbl through AppTypeCmb) are then lined up in three rows next to the form's own
 * items 163, 171, 172, 4 and 44. The same placement runs again after every resize, so the custom
 * items follow the built-in ones. Every COM object taken from the form is released in a finally
 * block once the handler is done with it.
 */
using System;
using System.Data.SqlTypes;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI;
using CylaLia.Core.Extensions;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Improvements;

using SAPItems = SAPbobsCOM.Items;
using SAPbobsCOM;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.SAP.EquipmentCard
{
    /// <summary>
    /// The attribute and HandleEvent both use the form type 60150, so changing one without the
    /// other makes this handler disagree with its own filter.
    /// </summary>
    [EnableEvent("60150")]
    class EquipmentCardEventHandler : ApplicationItemEvent
    {
        public EquipmentCardEventHandler() { }

        /// <summary>
        /// Runs before the form is shown. The XML merge happens first so that any items the file
        /// defines exist when they are looked up by UID below; the layout then uses the built-in
        /// items' current positions.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    FormUpdater.UpdateFormEx(form, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\EquipmentCard\\EquipmentCardForm.xml", "EquipmentCard");

                    SAPbouiCOM.Items Items = form.Items;
                    SAPbouiCOM.Item activeLbl = Items.Item("163");
                    SAPbouiCOM.Item activeTbx = Items.Item("171");
                    SAPbouiCOM.Item resGrpLbl = Items.Item("164");
                    SAPbouiCOM.Item resGrpCmb = Items.Item("172");
                    SAPbouiCOM.Item resCodeLbl = Items.Item("4");
                    SAPbouiCOM.Item resNameLbl = Items.Item("44");

                    SAPbouiCOM.Item miCodeLbl = Items.Item("MiCodeLbl");
                    SAPbouiCOM.Item miCodeLnk = Items.Item("MiCodeLnk");
                    SAPbouiCOM.Item miCodeTbx = Items.Item("MiCodeTbx");
                    SAPbouiCOM.Item miNameLbl = Items.Item("MiNameLbl");
                    SAPbouiCOM.Item miNameTbx = Items.Item("MiNameTbx");
                    SAPbouiCOM.Item appTypeLbl = Items.Item("AppTypeLbl");
                    SAPbouiCOM.Item appTypeCmb = Items.Item("AppTypeCmb");
                    try
                    {
                        // Each offset is the horizontal gap between a pair of built-in items,
                        // reused to step one more column to the right. For example, if
                        // resCodeLbl.Left is 5 and activeLbl.Left is 150, the offset is 145 and
                        // the new labels start at 150 + 145 = 295.
                        int labelWidthOffset = activeLbl.Left - resCodeLbl.Left;
                        int colunWidthOffset = activeTbx.Left - resNameLbl.Left;

                        int labelWidth = activeLbl.Width;
                        int colunWidth = activeTbx.Width;

                        // Labels copy activeLbl's height and the text box and combo copy
                        // activeTbx's height, so each custom control matches the built-in control
                        // of the same kind.
                        int ctrlHeight = activeLbl.Height;
                        int ctrlHeight2 = activeTbx.Height;

                        int left = activeLbl.Left + labelWidthOffset;
                        int left2 = activeTbx.Left + colunWidthOffset;

                        // Row 1 aligns with item 171 and row 2 with item 172. The third row is
                        // derived from these two further down.
                        int row1Top = activeTbx.Top;

                        int row2Top = resGrpCmb.Top;

                        //Item Code
                        miCodeLbl.Left = left;
                        miCodeLbl.Top = row1Top;
                        miCodeLbl.Width = labelWidth;
                        miCodeLbl.Height = ctrlHeight;

                        miCodeTbx.Left = left2;
                        miCodeTbx.Top = row1Top;
                        miCodeTbx.Width = colunWidth;
                        miCodeTbx.Height = ctrlHeight2;

                        // The 13x14 link sits 17 to the left of the code text box, leaving a 4 gap
                        // before the box, and is raised by 1 relative to the row.
                        miCodeLnk.Left = left2 - 17;
                        miCodeLnk.Top = row1Top - 1;
                        miCodeLnk.Width = 13;
                        miCodeLnk.Height = 14;

                        //Item Name
                        miNameLbl.Left = left;
                        miNameLbl.Top = row2Top;
                        miNameLbl.Width = labelWidth;
                        miNameLbl.Height = ctrlHeight;

                        miNameTbx.Left = left2;
                        miNameTbx.Top = row2Top;
                        miNameTbx.Width = colunWidth;
                        miNameTbx.Height = ctrlHeight2;

                        //Application Type
                        appTypeLbl.Left = left;
                        // The third row continues the spacing between rows 1 and 2. For example,
                        // with row1Top 100 and row2Top 115 it lands at 115 + 15 = 130.
                        appTypeLbl.Top = row2Top + (row2Top - row1Top);
                        appTypeLbl.Width = labelWidth;
                        appTypeLbl.Height = ctrlHeight;

                        appTypeCmb.Left = left2;
                        appTypeCmb.Top = row2Top + (row2Top - row1Top);
                        appTypeCmb.Width = colunWidth;
                        appTypeCmb.Height = ctrlHeight2;

                        // The finally block below still runs after this return, so the item
                        // references are released on both the normal path and the exception path.
                        return;
                    }
                    finally
                    {
                        // Releases happen in reverse order of lookup, with the Items collection
                        // last because every item was obtained through it. The form itself is
                        // released by the outer finally.
                        Memory.ReleaseComObject(appTypeCmb);
                        Memory.ReleaseComObject(appTypeLbl);
                        Memory.ReleaseComObject(miNameTbx);
                        Memory.ReleaseComObject(miNameLbl);
                        Memory.ReleaseComObject(miCodeTbx);
                        Memory.ReleaseComObject(miCodeLnk);
                        Memory.ReleaseComObject(miCodeLbl);

                        Memory.ReleaseComObject(resNameLbl);
                        Memory.ReleaseComObject(resCodeLbl);
                        Memory.ReleaseComObject(resGrpCmb);
                        Memory.ReleaseComObject(resGrpLbl);
                        Memory.ReleaseComObject(activeTbx);
                        Memory.ReleaseComObject(activeLbl);

                        Memory.ReleaseComObject(Items);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }

            }
            catch (Exception ex)
            {
                // A bare throw rethrows the same exception with its original stack trace, so
                // callers see it unchanged.
                throw;
            }
        }
        /// <summary>
        /// Reacts after a press only when the pressed item is MiCodeLnk. It reads the code from
        /// MiCodeTbx and opens the matching master-data record.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Presses on any other item skip straight to the outer finally, which releases
                    // only the form.
                    if (itemEvent.ItemUID == "MiCodeLnk")
                    {

                        SAPbouiCOM.Items Items = form.Items;
                        SAPbouiCOM.Item miCodeTbx = Items.Item("MiCodeTbx");
                        SAPbouiCOM.EditText txtItemCode = miCodeTbx.Specific as SAPbouiCOM.EditText;
                        try
                        {
                            // The code is read from the text box's current value, not from a data
                            // source, so whatever is shown on screen at the time of the press is
                            // used.
                            string itemCode = txtItemCode.Value;

                            // An empty or null code opens nothing. The finally block still
                            // releases the three references taken above.
                            if (string.IsNullOrEmpty(itemCode))
                                return;

                            // The text-box value is passed as the record key, together with the
                            // Items object type.
                            FormOpener.OpenMasterDataForm(
                                                                "DORBEFEN_MainItem",
                                                                itemCode, //key
                                                                ObjectTypes.Items,
                                                                false
                                                         );
                            return;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(txtItemCode);
                            Memory.ReleaseComObject(miCodeTbx);
                            Memory.ReleaseComObject(Items);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Repeats the load-time layout but does not merge the XML file again, so it relies on the
        /// custom items already being on the form. Any change to the placement rules has to be made
        /// both here and in OnFormLoadBefore, or the controls will jump after the first resize.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This inner try ends in an empty catch, so any exception raised while getting or
                // moving items is dropped here and never reaches the outer rethrow. Positions
                // already assigned before the error stay as they are.
                try
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        SAPbouiCOM.Items Items = form.Items;
                        SAPbouiCOM.Item activeLbl = Items.Item("163");
                        SAPbouiCOM.Item activeTbx = Items.Item("171");
                        SAPbouiCOM.Item resGrpLbl = Items.Item("164");
                        SAPbouiCOM.Item resGrpCmb = Items.Item("172");
                        SAPbouiCOM.Item resCodeLbl = Items.Item("4");
                        SAPbouiCOM.Item resNameLbl = Items.Item("44");

                        SAPbouiCOM.Item miCodeLbl = Items.Item("MiCodeLbl");
                        SAPbouiCOM.Item miCodeLnk = Items.Item("MiCodeLnk");
                        SAPbouiCOM.Item miCodeTbx = Items.Item("MiCodeTbx");
                        SAPbouiCOM.Item miNameLbl = Items.Item("MiNameLbl");
                        SAPbouiCOM.Item miNameTbx = Items.Item("MiNameTbx");
                        SAPbouiCOM.Item appTypeLbl = Items.Item("AppTypeLbl");
                        SAPbouiCOM.Item appTypeCmb = Items.Item("AppTypeCmb");
                        try
                        {
                            // The offsets are recomputed from the built-in items on every resize,
                            // so the custom controls follow wherever the form has moved items 163,
                            // 171 and 172.
                            int labelWidthOffset = activeLbl.Left - resCodeLbl.Left;
                            int colunWidthOffset = activeTbx.Left - resNameLbl.Left;

                            int labelWidth = activeLbl.Width;
                            int colunWidth = activeTbx.Width;

                            int ctrlHeight = activeLbl.Height;
                            int ctrlHeight2 = activeTbx.Height;

                            int left = activeLbl.Left + labelWidthOffset;
                            int left2 = activeTbx.Left + colunWidthOffset;

                            int row1Top = activeTbx.Top;

                            int row2Top = resGrpCmb.Top;

                            //Item Code
                            miCodeLbl.Left = left;
                            miCodeLbl.Top = row1Top;
                            miCodeLbl.Width = labelWidth;
                            miCodeLbl.Height = ctrlHeight;

                            miCodeTbx.Left = left2;
                            miCodeTbx.Top = row1Top;
                            miCodeTbx.Width = colunWidth;
                            miCodeTbx.Height = ctrlHeight2;

                            // The link gets the same fixed placement as at load time, 17 to the
                            // left of the text box and one above row 1.
                            miCodeLnk.Left = left2 - 17;
                            miCodeLnk.Top = row1Top - 1;
                            miCodeLnk.Width = 13;
                            miCodeLnk.Height = 14;

                            //Item Name
                            miNameLbl.Left = left;
                            miNameLbl.Top = row2Top;
                            miNameLbl.Width = labelWidth;
                            miNameLbl.Height = ctrlHeight;

                            miNameTbx.Left = left2;
                            miNameTbx.Top = row2Top;
                            miNameTbx.Width = colunWidth;
                            miNameTbx.Height = ctrlHeight2;

                            //Application Type
                            appTypeLbl.Left = left;
                            // The third row is again placed one row-gap below row 2, using the
                            // tops read during this resize.
                            appTypeLbl.Top = row2Top + (row2Top - row1Top);
                            appTypeLbl.Width = labelWidth;
                            appTypeLbl.Height = ctrlHeight;

                            appTypeCmb.Left = left2;
                            appTypeCmb.Top = row2Top + (row2Top - row1Top);
                            appTypeCmb.Width = colunWidth;
                            appTypeCmb.Height = ctrlHeight2;
                        }
                        finally
                        {
                            // Releases run in the same reverse order as at load time and happen
                            // before the form is released by the next finally.
                            Memory.ReleaseComObject(appTypeCmb);
                            Memory.ReleaseComObject(appTypeLbl);
                            Memory.ReleaseComObject(miNameTbx);
                            Memory.ReleaseComObject(miNameLbl);
                            Memory.ReleaseComObject(miCodeTbx);
                            Memory.ReleaseComObject(miCodeLnk);
                            Memory.ReleaseComObject(miCodeLbl);

                            Memory.ReleaseComObject(resNameLbl);
                            Memory.ReleaseComObject(resCodeLbl);
                            Memory.ReleaseComObject(resGrpCmb);
                            Memory.ReleaseComObject(resGrpLbl);
                            Memory.ReleaseComObject(activeTbx);
                            Memory.ReleaseComObject(activeLbl);

                            Memory.ReleaseComObject(Items);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
                catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Decides which item events reach this handler. It returns true only when the event's
        /// FormTypeEx is exactly 60150.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "60150";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
