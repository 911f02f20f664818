/*
 * Extends the form of type "60150" with extra controls and keeps them laid out. Before the form
 * loads, FormUpdater merges the items defined in an XML file into it. The new Mi code, Mi name and
 * App type label/field pairs are then placed on three rows, positioned relative to the built-in
 * items 163, 171, 172, 4 and 44. The same layout calculation runs again after every resize.
 * Pressing the Mi code link button opens the item master record whose code is in the Mi code
 * field. Each COM object the handlers fetch is released in a finally block, with the innermost
 * objects released first.
 */
using System;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.EquipmentCard
{
    /// <summary>
    /// The EnableEvent attribute and HandleEvent both limit this handler to form type "60150", so
    /// the two values must be changed together.
    /// </summary>
    [EnableEvent("60150")]
    class EquipmentCardEventHandler : ApplicationItemEvent
    {
        public EquipmentCardEventHandler() { }

        /// <summary>
        /// Runs before the form is shown. UpdateFormEx must come first, because the later lookups
        /// of MiCodeLbl and the other added items depend on the XML having created them. Any
        /// exception here propagates to the caller, after the COM objects acquired so far are
        /// released.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // The outer try/finally releases the form even when UpdateFormEx or an item lookup
            // throws.
            try
            {
                FormUpdater.UpdateFormEx(form, itemEvent.FormTypeEx, @"UI\Forms\SAP\EquipmentCard\EquipmentCardForm.xml", "EquipmentCard");
                Items items = form.Items;
                Item itm163 = items.Item("163");
                Item itm171 = items.Item("171");
                Item itm164 = items.Item("164");
                Item itm172 = items.Item("172");
                Item itm4 = items.Item("4");
                Item itm44 = items.Item("44");
                Item itmMiCodeLbl = items.Item("MiCodeLbl");
                Item itmMiCodeLnk = items.Item("MiCodeLnk");
                Item itmMiCodeTbx = items.Item("MiCodeTbx");
                Item itmMiNameLbl = items.Item("MiNameLbl");
                Item itmMiNameTbx = items.Item("MiNameTbx");
                Item itmAppTypeLbl = items.Item("AppTypeLbl");
                Item itmAppTypeCmb = items.Item("AppTypeCmb");
                try
                {
                    // dx is the gap between label 163 and item 4. Adding it to 163.Left gives a
                    // new label column shifted right by that same gap. For example, 4.Left=5 and
                    // 163.Left=300 give dx=295 and leftLbl=595. dyValue does the same for the
                    // field column, using 171 and 44.
                    int dx = itm163.Left - itm4.Left;
                    int dyValue = itm171.Left - itm44.Left;
                    int widthLbl = itm163.Width;
                    int widthLbl2 = itm171.Width;
                    int height = itm163.Height;
                    int height2 = itm171.Height;
                    int leftLbl = itm163.Left + dx;
                    int leftLbl2 = itm171.Left + dyValue;
                    // Rows come from the built-in fields. Mi code shares 171's row and Mi name
                    // shares 172's row.
                    int topMiCode = itm171.Top;
                    var topStat = itm172.Top;
                    // The App type row sits one row-pitch below 172. For example, 171.Top=100 and
                    // 172.Top=115 give a pitch of 15 and topMiName=130.
                    var topMiName = topStat + (topStat - topMiCode);
                    // Every label copies 163's width and height, and every field copies 171's, so
                    // the added pairs match the built-in ones.
                    itmMiCodeLbl.Left = leftLbl;
                    itmMiCodeLbl.Top = topMiCode;
                    itmMiCodeLbl.Width = widthLbl;
                    itmMiCodeLbl.Height = height;
                    itmMiCodeTbx.Left = leftLbl2;
                    itmMiCodeTbx.Top = topMiCode;
                    itmMiCodeTbx.Width = widthLbl2;
                    itmMiCodeTbx.Height = height2;
                    // The link arrow is a fixed 13x14 box sitting 17 units left of the Mi code
                    // field and one unit higher. With leftLbl2=600 it spans 583 to 596, leaving a
                    // 4-unit gap before the field.
                    itmMiCodeLnk.Left = leftLbl2 - 17;
                    itmMiCodeLnk.Top = topMiCode - 1;
                    itmMiCodeLnk.Width = 13;
                    itmMiCodeLnk.Height = 14;
                    itmMiNameLbl.Left = leftLbl;
                    itmMiNameLbl.Top = topStat;
                    itmMiNameLbl.Width = widthLbl;
                    itmMiNameLbl.Height = height;
                    itmMiNameTbx.Left = leftLbl2;
                    itmMiNameTbx.Top = topStat;
                    itmMiNameTbx.Width = widthLbl2;
                    itmMiNameTbx.Height = height2;
                    itmAppTypeLbl.Left = leftLbl;
                    itmAppTypeLbl.Top = topMiName;
                    itmAppTypeLbl.Width = widthLbl;
                    itmAppTypeLbl.Height = height;
                    itmAppTypeCmb.Left = leftLbl2;
                    itmAppTypeCmb.Top = topMiName;
                    itmAppTypeCmb.Width = widthLbl2;
                    itmAppTypeCmb.Height = height2;
                }
                finally
                {
                    // Items are released in reverse order of acquisition, and the Items collection
                    // is released last, after every Item taken from it.
                    Memory.ReleaseComObject(itmAppTypeCmb);
                    Memory.ReleaseComObject(itmAppTypeLbl);
                    Memory.ReleaseComObject(itmMiNameTbx);
                    Memory.ReleaseComObject(itmMiNameLbl);
                    Memory.ReleaseComObject(itmMiCodeTbx);
                    Memory.ReleaseComObject(itmMiCodeLnk);
                    Memory.ReleaseComObject(itmMiCodeLbl);
                    Memory.ReleaseComObject(itm44);
                    Memory.ReleaseComObject(itm4);
                    Memory.ReleaseComObject(itm172);
                    Memory.ReleaseComObject(itm164);
                    Memory.ReleaseComObject(itm171);
                    Memory.ReleaseComObject(itm163);
                    Memory.ReleaseComObject(items);
                }
            }
            finally { Memory.ReleaseComObject(form); }
        }

        /// <summary>
        /// Only a press on MiCodeLnk is handled. Every other item UID just releases the form.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // This is an ordinary case-sensitive string comparison with the item UID set in
                // the XML.
                if (itemEvent.ItemUID == "MiCodeLnk")
                {
                    Items items = form.Items;
                    Item itemEditMI = items.Item("MiCodeTbx");
                    // The Mi code field's Specific is cast to EditText so that its current text
                    // can be read.
                    EditText objectEdit = itemEditMI.Specific as EditText;
                    try
                    {
                        var objectCode = objectEdit.Value;
                        // A null or empty code opens nothing, so pressing the link on an empty
                        // field does nothing.
                        if (!string.IsNullOrEmpty(objectCode))
                        {
                            // Opens the master data form for an ItemMaster object, keyed by the
                            // code typed in the Mi code field.
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", objectCode, API.Core.ObjectTypes.ItemMaster, false);
                        }
                    }
                    finally
                    {
                        // Released from the innermost object outward: the EditText, then its Item,
                        // then the collection.
                        Memory.ReleaseComObject(objectEdit);
                        Memory.ReleaseComObject(itemEditMI);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Resizing moves the built-in anchor items, so the layout is recalculated after each
        /// resize. Unlike the load handler, the outer catch swallows every exception, so a missing
        /// item or a COM failure during a resize leaves the controls where they were and is not
        /// reported.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    Items items = form.Items;
                    Item itm163 = items.Item("163");
                    Item itm171 = items.Item("171");
                    Item itm164 = items.Item("164");
                    Item itm172 = items.Item("172");
                    Item itm4 = items.Item("4");
                    Item itm44 = items.Item("44");
                    Item itmMiCodeLbl = items.Item("MiCodeLbl");
                    Item itmMiCodeLnk = items.Item("MiCodeLnk");
                    Item itmMiCodeTbx = items.Item("MiCodeTbx");
                    Item itmMiNameLbl = items.Item("MiNameLbl");
                    Item itmMiNameTbx = items.Item("MiNameTbx");
                    Item itmAppTypeLbl = items.Item("AppTypeLbl");
                    Item itmAppTypeCmb = items.Item("AppTypeCmb");
                    try
                    {
                        // Repeats the load-time calculation step for step. Any change to offsets
                        // or sizes has to be made in both places, or the layout will change after
                        // the first resize.
                        int dx = itm163.Left - itm4.Left;
                        int dyValue = itm171.Left - itm44.Left;
                        int widthLbl = itm163.Width;
                        int widthLbl2 = itm171.Width;
                        int height = itm163.Height;
                        int height2 = itm171.Height;
                        int leftLbl = itm163.Left + dx;
                        int leftLbl2 = itm171.Left + dyValue;
                        int topMiCode = itm171.Top;
                        var topStat = itm172.Top;
                        var topMiName = topStat + (topStat - topMiCode);
                        itmMiCodeLbl.Left = leftLbl;
                        itmMiCodeLbl.Top = topMiCode;
                        itmMiCodeLbl.Width = widthLbl;
                        itmMiCodeLbl.Height = height;
                        itmMiCodeTbx.Left = leftLbl2;
                        itmMiCodeTbx.Top = topMiCode;
                        itmMiCodeTbx.Width = widthLbl2;
                        itmMiCodeTbx.Height = height2;
                        // The same fixed 17-unit offset and 13x14 size as at load.
                        itmMiCodeLnk.Left = leftLbl2 - 17;
                        itmMiCodeLnk.Top = topMiCode - 1;
                        itmMiCodeLnk.Width = 13;
                        itmMiCodeLnk.Height = 14;
                        itmMiNameLbl.Left = leftLbl;
                        itmMiNameLbl.Top = topStat;
                        itmMiNameLbl.Width = widthLbl;
                        itmMiNameLbl.Height = height;
                        itmMiNameTbx.Left = leftLbl2;
                        itmMiNameTbx.Top = topStat;
                        itmMiNameTbx.Width = widthLbl2;
                        itmMiNameTbx.Height = height2;
                        itmAppTypeLbl.Left = leftLbl;
                        itmAppTypeLbl.Top = topMiName;
                        itmAppTypeLbl.Width = widthLbl;
                        itmAppTypeLbl.Height = height;
                        itmAppTypeCmb.Left = leftLbl2;
                        itmAppTypeCmb.Top = topMiName;
                        itmAppTypeCmb.Width = widthLbl2;
                        itmAppTypeCmb.Height = height2;
                    }
                    finally
                    {
                        // Released in the same reverse order as in the load handler.
                        Memory.ReleaseComObject(itmAppTypeCmb);
                        Memory.ReleaseComObject(itmAppTypeLbl);
                        Memory.ReleaseComObject(itmMiNameTbx);
                        Memory.ReleaseComObject(itmMiNameLbl);
                        Memory.ReleaseComObject(itmMiCodeTbx);
                        Memory.ReleaseComObject(itmMiCodeLnk);
                        Memory.ReleaseComObject(itmMiCodeLbl);
                        Memory.ReleaseComObject(itm44);
                        Memory.ReleaseComObject(itm4);
                        Memory.ReleaseComObject(itm172);
                        Memory.ReleaseComObject(itm164);
                        Memory.ReleaseComObject(itm171);
                        Memory.ReleaseComObject(itm163);
                        Memory.ReleaseComObject(items);
                    }
                }
                finally { Memory.ReleaseComObject(form); }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Acts as a runtime filter: only events whose FormTypeEx is exactly "60150" reach the
        /// overrides above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "60150";
        }
    }
}
