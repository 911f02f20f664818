/*
 * Handles user-interface events of the form of type 651, driven mostly by its OCLG header data
 * source. On load it merges an XML layout into the form and places the added controls: a service
 * call combo, a linked-document row, and source, operation and resource rows, all sized from
 * existing items. Link buttons read OCLG fields to open the linked document, operation or resource
 * form. The choose-from-list for operations and resources is replaced by DataSelectorForm, whose
 * static properties are filled by OpenCustomCFL before OpenForm is called, and its chosen row
 * comes back through OnDataSelectionAfter. Values are written into disabled edit fields by
 * enabling them, setting the value, clicking item "9" (or "15") to move focus, then disabling them
 * again.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Linq;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using ItemUtils = CylaLia.ProcessForce.API.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Events.SAP.Activity
{
    /// <summary>
    /// Only form type 651 is handled, matching the check in HandleEvent.
    /// </summary>
    [EnableEvent("651")]
    internal class ActivityEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Cancels the default press for the three link buttons and opens the target form itself;
        /// other items pass through untouched.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                if (itemEvent.ItemUID == "lnkDspBoat")
                {
                    // Every value here comes from row 0 of OCLG, the form's single header record,
                    // and is trimmed because data source values may carry trailing spaces.
                    var oclg = itemEvent.CurrentForm.DataSources.DBDataSources.Item("OCLG");
                    string type = oclg.GetValue("U_DocType", 0).Trim();
                    string docNum = oclg.GetValue("U_DocNum", 0).Trim();
                    string key = oclg.GetValue("U_DocKey", 0).Trim();
                    // The stored document type picks the form to open, with U_DocKey passed as the
                    // key. Additional batches open as master data; all other types open as
                    // documents. A type with no match opens nothing.
                    if (type == "DORBEFEN_ManufacOrd")
                    {
                        FormOpener.OpenDocumentForm("DORBEFEN_6", key, ObjectTypes._DSMOR);
                    }
                    if (type == "DORBEFEN_AdditonalBatch")
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_85",
                                                        key, ObjectTypes._DSABTH, false);
                    }
                    if (type == "DORBEFEN_QCTest")
                    {
                        FormOpener.OpenDocumentForm("DORBEFEN_OQCT", key, ObjectTypes._DSQCT);
                    }
                    if (type == "DORBEFEN_NcmrTrans")
                    {
                        FormOpener.OpenDocumentForm("DORBEFEN_ONTR", key, ObjectTypes._DSNMT);
                    }
                    if (type == "DORBEFEN_Complaint")
                    {
                        FormOpener.OpenDocumentForm("DORBEFEN_CPL", key, ObjectTypes._DSCMT);
                    }
                    if (type == "DORBEFEN_VehInsp")
                    {
                        FormOpener.OpenDocumentForm("DORBEFEN_VIC", key, ObjectTypes._DSVIC);
                    }
                    // The event is cancelled whether or not a form was opened, so the form's own
                    // link handling never runs for this button.
                    SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "lnkOpr")
                {
                    // An empty operation code opens nothing, but the press is still cancelled
                    // below.
                    var Code = itemEvent.CurrentForm.DataSources.DBDataSources.Item("OCLG").GetValue("U_OprCode", 0).Trim();
                    if (!string.IsNullOrEmpty(Code))
                    {
                        // The stored code is passed through GetOperationCode with an empty first
                        // argument, and the result is the key of the operation master data form.
                        FormOpener.OpenMasterDataForm("DORBEFEN_14",
                                                        ItemUtils.Technology.GetOperationCode("", Code), ObjectTypes._DSOpr, false);
                    }
                    SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "lnkRsc")
                {
                    // Same pattern as the operation link, using U_RscCode and GetResourceCode to
                    // open the resource master data form.
                    var Code = itemEvent.CurrentForm.DataSources.DBDataSources.Item("OCLG").GetValue("U_RscCode", 0).Trim();
                    if (!string.IsNullOrEmpty(Code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12",
                                                        ItemUtils.Technology.GetResourceCode("", Code), ObjectTypes._DSRsc, false);
                    }
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before the form is shown. It merges the XML layout, then sets the position of each
        /// added control from the geometry of existing items, so the layout follows whatever sizes
        /// the form already has.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\Activity\\DORBEFEN_Activity.xml", "Activity");

                Items items = itemEvent.CurrentForm.Items;
                // Row spacing is the vertical gap between items 143 and 145; for example, tops of
                // 100 and 115 give a spacing of 15.
                var spacing = items.Item("145").Top - items.Item("143").Top; //row spacing

                var offseta = items.Item("50").Top; //starting top offset
                // Despite its name, offsetaleft is the height of item 50. It is used as the height
                // of every placed control and as the width of the lookup buttons, which makes them
                // square.
                var offsetaleft = items.Item("50").Height; //starting height

                // Places the second row one step below item 50, using the step from item 47 to
                // item 50. With item 50 at top 200 and item 47 at 185, offsetb is 200 + 15 = 215.
                var offsetb = offseta + (offseta - items.Item("47").Top); //second row top offset

                var carpesDspBoatLabelLeft = items.Item("146").Left; //starting label left offset
                var carpesDspBoatLabelWidth = items.Item("146").Width; //starting label width

                // Items 143 and 145 move 4 pixels left before 145's left edge is read, so every
                // text box aligned to it sits at the shifted position.
                items.Item("143").Left = items.Item("143").Left - 4;
                items.Item("145").Left = items.Item("145").Left - 4;
                var left = items.Item("145").Left; //starting textbox left
                var width = items.Item("145").Width;//starting text box width

                Item itemServCall = items.Item("lbServCall");
                Item itemServCall2 = items.Item("tbServCall");
                Item item = items.Item("lblDspBoat");
                Item item2 = items.Item("tbxDspBoat");
                Item item3 = items.Item("lnkDspBoat");
                Item item4 = items.Item("clfDspBoat");

                // Item 48's width is reused as the width of each link arrow, which is placed just
                // left of its text box.
                var sourceWidth = items.Item("48").Width;//source text box width


                var sourceTop = items.Item("148").Top;
                // The operation and resource rows stack below item 148 at the row spacing. For
                // example, sourceTop 300 and spacing 15 give rows at 315 and 330.
                var sourceTopR1 = sourceTop + spacing; //operation row
                var sourceTopR2 = sourceTopR1 + spacing; //resource row


                // The service call label and combo take the first row at item 50's top, in the
                // label and text box columns.
                itemServCall.Left = carpesDspBoatLabelLeft;
                itemServCall.Top = offseta;
                itemServCall.Width = carpesDspBoatLabelWidth;
                itemServCall.Height = offsetaleft;


                itemServCall2.Left = left;
                itemServCall2.Top = offseta;
                itemServCall2.Width = width;
                itemServCall2.Height = offsetaleft;
                ((ComboBox)itemServCall2.Specific).ExpandType = BoExpandType.et_DescriptionOnly;



                // The linked-document label, field, link and lookup button take the second row at
                // offsetb.
                item.Left = carpesDspBoatLabelLeft;
                item.Top = offsetb;
                item.Width = carpesDspBoatLabelWidth;
                item.Height = offsetaleft;

                item2.Left = left;
                item2.Top = offsetb;
                item2.Width = width;
                item2.Height = offsetaleft;



                // Link arrows sit one pixel higher than their row and end exactly at the text
                // box's left edge (left - sourceWidth + sourceWidth = left).
                item3.Top = offsetb - 1;
                item3.Width = sourceWidth;
                item3.Left = left - sourceWidth;
                item3.Height = offsetaleft;


                item4.Top = offsetb;
                // Lookup buttons start one pixel right of the text box's right edge.
                item4.Left = left + width + 1;
                item4.Height = offsetaleft;
                item4.Width = offsetaleft;


                // Item 50 is narrowed by 30 pixels.
                items.Item("50").Width -= 30;

                Item itemSource = items.Item("lbSource2");
                Item item55 = items.Item("tbSource");
                Item item6 = items.Item("lblOpr");
                Item item7 = items.Item("lnkOpr");
                Item item8 = items.Item("tbxopr");
                Item item9 = items.Item("clfOpr");
                Item item10 = items.Item("lblRsc");
                Item item11 = items.Item("lnkRsc");
                Item item12 = items.Item("tbxrsc");
                Item item13 = items.Item("clfRsc");




                itemSource.Top = sourceTop;
                item55.Top = sourceTop;
                item6.Top = sourceTopR1;
                // The operation and resource links get the same one-pixel raise as the
                // linked-document link.
                item7.Top = sourceTopR1 - 1;
                item8.Top = sourceTopR1;
                item9.Top = sourceTopR1;
                item10.Top = sourceTopR2;
                item11.Top = sourceTopR2 - 1;
                item12.Top = sourceTopR2;
                item13.Top = sourceTopR2;



                // Every row shares the same label column, text box column, link column and button
                // column computed above.
                itemSource.Left = carpesDspBoatLabelLeft;
                item10.Left = carpesDspBoatLabelLeft;
                item6.Left = carpesDspBoatLabelLeft;
                item13.Left = left + width + 1;
                item9.Left = left + width + 1;
                item12.Left = left;
                item8.Left = left;
                item55.Left = left;
                item7.Left = left - sourceWidth;
                item11.Left = left - sourceWidth;
                itemSource.Width = carpesDspBoatLabelWidth;
                item10.Width = carpesDspBoatLabelWidth;
                item6.Width = carpesDspBoatLabelWidth;
                item55.Width = width;
                item8.Width = width;
                item12.Width = width;
                item13.Width = offsetaleft;
                item9.Width = offsetaleft;
                item7.Width = sourceWidth;
                item11.Width = sourceWidth;
                item55.Height = offsetaleft;
                itemSource.Height = offsetaleft;
                item8.Height = offsetaleft;
                item12.Height = offsetaleft;
                item13.Height = offsetaleft;
                item9.Height = offsetaleft;
                item7.Height = offsetaleft;
                item11.Height = offsetaleft;

                // Unfreezes the form so the repositioned items are drawn.
                itemEvent.CurrentForm.Freeze(false);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// For the "Opr" and "Rsc" lists, the standard choose-from-list is always cancelled. A
        /// custom selector opens only when the activity is linked to a manufacturing order with a
        /// document number and OpenCustomCFL agrees.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {


                // The base handler runs first for every list, including lists this override
                // ignores.
                base.OnChooseFromListBefore(FormUID, ref itemEvent);
                var cfl = itemEvent.CFL_Event;
                switch (cfl.ChooseFromListUID)
                {
                    case "Opr":
                    case "Rsc":
                        var source = itemEvent.CurrentForm.DataSources;
                        var sources = source.DBDataSources;
                        var oclg = sources.Item("OCLG");
                        string docType = oclg.GetValue("U_DocType", 0).Trim();
                        string docNum = oclg.GetValue("U_DocNum", 0).Trim();
                        if (docType == "DORBEFEN_ManufacOrd" && !string.IsNullOrEmpty(docNum))
                        {
                            // OpenCustomCFL sets the selector's static properties. It must run
                            // before OpenForm, and returns false when no selector should open.
                            bool open = OpenCustomCFL(cfl.ChooseFromListUID, itemEvent.CurrentForm, oclg);
                            SetBubbleEvent(false);
                            if (open)
                                DataSelectorForm.OpenForm(cfl.ChooseFromListUID, itemEvent, true);
                        }
                        else
                        {
                            SetBubbleEvent(false);
                        }
                        // Releases the COM wrappers taken from the form's data sources.
                        Memory.ReleaseComObject(new object[] { oclg, sources, source });


                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Receives the row picked in DataSelectorForm. Nothing happens when the selection is null
        /// or empty; otherwise only the first row is used, which suits the single-selection setup
        /// in OpenCustomCFL.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {

                if ((evargs.Values != null) && (evargs.Values.Count > 0))
                {
                    // The form is looked up by the UID passed in, since this callback carries no
                    // item event. Freezing it hides the enable, write and disable flicker, and the
                    // finally block always unfreezes it.
                    Form f = ConnectionHolder.Application.Forms.Item(FormUID);
                    f.Freeze(true);
                    try
                    {
                        DataSource source = f.DataSources;
                        var sources = source.DBDataSources;
                        var oclg = sources.Item("OCLG");

                        // Pairs of fields: tbxopr with tbxDHidO hold the operation code and its
                        // line number, and tbxrsc with tbxDHidR hold the resource code and its
                        // line number.
                        var tb1 = f.Items.Item("tbxopr");
                        var tb2 = f.Items.Item("tbxDHidO");

                        var tb3 = f.Items.Item("tbxrsc");
                        var tb4 = f.Items.Item("tbxDHidR");



                        var te1 = tb1.Specific as SAPbouiCOM.EditText;
                        var te2 = tb2.Specific as SAPbouiCOM.EditText;
                        var te3 = tb3.Specific as SAPbouiCOM.EditText;
                        var te4 = tb4.Specific as SAPbouiCOM.EditText;

                        switch (evargs.Type)
                        {

                            case "Opr":
                                var valuesO = evargs.Values.First();
                                // U_LineNum is the hidden first column of the selector query and
                                // is cast straight to int.
                                int lineNumO = (int)valuesO.Value["U_LineNum"];

                                valuesO = evargs.Values.First();
                                var operationCode = valuesO.Value["U_OprCode"] as string;

                                // Picking an operation fills the operation code and line number
                                // and clears the resource. The resource line becomes "0", so a
                                // resource left over from a different operation line is not kept.
                                tb1.Enabled = true;
                                tb3.Enabled = true;
                                tb4.Visible = true;
                                tb2.Visible = true;
                                tb4.Enabled = true;
                                tb2.Enabled = true;
                                te1.Value = operationCode;
                                te2.Value = lineNumO.ToString();
                                te3.Value = "";
                                te4.Value = "0";

                                // Clicking item "9", or "15" when "9" is disabled, moves focus off
                                // the edited fields, because a focused item cannot be disabled.
                                if (f.Items.Item("9").Enabled)
                                    f.Items.Item("9").Click();
                                else
                                    f.Items.Item("15").Click();

                                // The fields return to disabled, and the hidden line-number fields
                                // become invisible again.
                                tb1.Enabled = false;
                                tb3.Enabled = false;
                                tb2.Enabled = false;
                                tb4.Enabled = false;
                                tb2.Visible = false;
                                tb4.Visible = false;
                                break;

                            case "Rsc":
                                var valuesR = evargs.Values.First();
                                int lineNumR = (int)valuesR.Value["U_LineNum"];

                                valuesR = evargs.Values.First();
                                var resourceCode = valuesR.Value["U_RscCode"] as string;

                                // Picking a resource changes only the resource code and its line
                                // number; the operation stays as it is.
                                tb4.Visible = true;
                                tb4.Enabled = true;
                                tb3.Enabled = true;
                                te3.Value = resourceCode;
                                te4.Value = lineNumR.ToString();

                                if (f.Items.Item("9").Enabled)
                                    f.Items.Item("9").Click();
                                else
                                    f.Items.Item("15").Click();

                                tb3.Enabled = false;
                                tb4.Enabled = false;
                                tb4.Visible = false;
                                break;

                            default:
                                break;
                        }

                        // Releases every COM wrapper used here, including items and their specific
                        // edit texts.
                        Memory.ReleaseComObject(new object[] { oclg, sources, source, tb1, tb2, tb3, tb4, te4, te3, te2, te1 });
                    }
                    catch (Exception ex)
                    {

                        throw;
                    }
                    finally
                    {
                        f.Freeze(false);
                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Routes to the query builder for the list UID. Any UID other than "Rsc" or "Opr" returns
        /// false, so no selector opens.
        /// </summary>
        private bool OpenCustomCFL(string type, Form frm, DBDataSource header)
        {
            switch (type)
            {
                case "Rsc":
                    return OpenResourceCFL(frm, header);

                case "Opr":
                    return OpenOperationCFL(frm, header);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Sets up a selector of resources for the chosen operation line of the manufacturing
        /// order.
        /// </summary>
        private bool OpenResourceCFL(Form frm, DBDataSource header)
        {

            // U_DocKey must hold an integer; Convert.ToInt32 throws on text that is not numeric.
            int porductionOrderDocentry = Convert.ToInt32(header.GetValue("U_DocKey",0).Trim());
            string oprLineNum = header.GetValue("U_OprLineNum", 0).Trim();
            // An operation must be chosen first. An empty or "0" operation line cancels the event
            // and returns false, so the selector stays closed.
            if (string.IsNullOrEmpty(oprLineNum) || oprLineNum == "0")
            {
                SetBubbleEvent(false);
                return false;
            }

            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ActivityyResourceCFL");
                // Lists the resources whose operation code, routing operation code and DocEntry
                // match the operation row with the stored line number in the same order.
                DataSelectorForm.DataTable =
                String.Format(
                    @"select t0.""U_LineNum"",t0.""U_RscCode"",t2.""U_RscName"" from ""@DORBEFEN_MOR16"" t0 
inner join ""@DORBEFEN_MOR12"" t1 on t0.""U_OprCode"" = t1.""U_OprCode"" and t0.""U_RtgOprCode"" = t1.""U_RtgOprCode"" and t0.""DocEntry"" = t1.""DocEntry""
inner join ""@DORBEFEN_ORSC"" t2 on t0.""U_RscCode"" = t2.""U_RscCode""
where t0.""DocEntry"" = {0} and t1.""U_LineNum"" = {1} ", Parameters.ParseParameter(porductionOrderDocentry), Parameters.ParseParameter(oprLineNum));
                DataSelectorForm.MultipleSelection = false;
                DataSelectorForm.FormUid = frm.UniqueID;

                // The three flags match the three selected columns in order. The line number is
                // hidden but still returned to OnDataSelectionAfter as U_LineNum.
                DataSelectorForm.GridVisibles = new bool[] { false, true, true };
                DataSelectorForm.GridCaptions = new string[] { "LineNum",
                                                                Translation.GetTranslatedMessage("DORBEFEN_RscCode"),
                                                            Translation.GetTranslatedMessage("DORBEFEN_RESOURCENAME_CFL")};
                return true;
        }

        /// <summary>
        /// Sets up a selector of every operation row of the manufacturing order identified by
        /// U_DocKey, with line number, code, name and sequence.
        /// </summary>
        private bool OpenOperationCFL(Form frm, DBDataSource header)
        {
            int porductionOrderDocentry = Convert.ToInt32(header.GetValue("U_DocKey", 0).Trim());

            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ActivityyOperationCFL");
            DataSelectorForm.DataTable =
            String.Format(
                @"select t0.""U_LineNum"",t0.""U_OprCode"",t1.""U_OprName"",t0.""U_OprSequence"" from ""@DORBEFEN_MOR12"" t0 
inner join ""@DORBEFEN_OOPR"" t1 on t0.""U_OprCode"" = t1.""U_OprCode""
where t0.""DocEntry"" = {0}", Parameters.ParseParameter(porductionOrderDocentry));
            DataSelectorForm.MultipleSelection = false;
            DataSelectorForm.FormUid = frm.UniqueID;
            // Four flags for the four selected columns; only the line number is hidden.
            DataSelectorForm.GridVisibles = new bool[] { false, true, true, true };
            DataSelectorForm.GridCaptions = new string[] { "LineNum",
                                                            Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprCodeColumnTitle"),
                                                            Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprNameColumnTitle"),
                                                            Translation.GetTranslatedMessage("DORBEFEN_GANTTChartSequence") };
            
            // Always returns true, since this list has no precondition beyond a numeric U_DocKey.
            return true;
        }

        /// <summary>
        /// Clears the operation and resource codes and both hidden line numbers, using the same
        /// enable, write, click and disable sequence as the selection handler. Here the line
        /// numbers become empty rather than "0".
        /// </summary>
        public void ClearOperationResorceCombo(Form frm)
        {
            try
            {
            var tb1 = frm.Items.Item("tbxopr");                                        
            var tb2 = frm.Items.Item("tbxDHidO");

            var tb3 = frm.Items.Item("tbxrsc");
            var tb4 = frm.Items.Item("tbxDHidR");

            var te1 = tb1.Specific as SAPbouiCOM.EditText;
            var te2 = tb2.Specific as SAPbouiCOM.EditText;
            var te3 = tb3.Specific as SAPbouiCOM.EditText;
            var te4 = tb4.Specific as SAPbouiCOM.EditText;

            tb1.Enabled = true;
            tb3.Enabled = true;
            tb4.Visible = true;
            tb2.Visible = true;
            tb4.Enabled = true;
            tb2.Enabled = true;
            te1.Value = "";
            te2.Value = "";
            te3.Value = "";
            te4.Value = "";

            // The focus move must happen before the disable steps below.
            if (frm.Items.Item("9").Enabled)
                    frm.Items.Item("9").Click();
                else
                    frm.Items.Item("15").Click();


                tb1.Enabled = false;
                tb3.Enabled = false;
                tb2.Enabled = false;
                tb4.Enabled = false;
                tb2.Visible = false;
                tb4.Visible = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// When the service call combo changes, the linked-document lookup is pointed at a new
        /// choose-from-list. The linked document, operation, resource and hidden key fields are
        /// cleared so no value from the old type remains.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {


                if (itemEvent.ItemUID == "tbServCall")
                {
                    if (itemEvent.ItemChanged)
                    {
                        // The active item is saved here because the clicks below move focus; it is
                        // restored before the final disables.
                        var focused = itemEvent.CurrentForm.ActiveItem;

                        try
                        {
                            Items items2 = itemEvent.CurrentForm.Items;
                            itemEvent.CurrentForm.Freeze(true);

                            var val = (((ComboBox)items2.Item(itemEvent.ItemUID).Specific).Selected.Value).Trim();
                            EditText edit = (EditText)items2.Item("tbxDspBoat").Specific;

                            // The list id is the selected value with "2" appended. For example,
                            // "DORBEFEN_QCTest" becomes "DORBEFEN_QCTest2", and an empty value becomes
                            // "None2".
                            var uid = string.IsNullOrEmpty(val) ? "None2" : val + "2";


                            // Retargets the linked-document lookup button to the list for the
                            // chosen type.
                            Button button = (Button)(items2.Item("clfDspBoat")).Specific;
                            button.ChooseFromListUID = uid;

                            var tb1 = itemEvent.CurrentForm.Items.Item("tbxopr");
                            var tb2 = itemEvent.CurrentForm.Items.Item("tbxDHidO");

                            var tb3 = itemEvent.CurrentForm.Items.Item("tbxrsc");
                            var tb4 = itemEvent.CurrentForm.Items.Item("tbxDHidR");



                            var te1 = tb1.Specific as SAPbouiCOM.EditText;
                            var te2 = tb2.Specific as SAPbouiCOM.EditText;
                            var te3 = tb3.Specific as SAPbouiCOM.EditText;
                            var te4 = tb4.Specific as SAPbouiCOM.EditText;
                            // The visible linked-document number is cleared along with the hidden
                            // fields below.
                            edit.Value = "";

                            var te5 = items2.Item("tbxDHidDe");


                            var lineNumO = 0;
                            var operationCode = "";


                            // Same reset as in OnDataSelectionAfter: operation code empty,
                            // operation line "0", resource empty, resource line "0".
                            tb1.Enabled = true;
                            tb3.Enabled = true;
                            tb4.Visible = true;
                            tb2.Visible = true;
                            tb4.Enabled = true;
                            tb2.Enabled = true;
                            te1.Value = operationCode;
                            te2.Value = lineNumO.ToString();
                            te3.Value = "";
                            te4.Value = "0";

                            if (itemEvent.CurrentForm.Items.Item("9").Enabled)
                                itemEvent.CurrentForm.Items.Item("9").Click();
                            else
                                itemEvent.CurrentForm.Items.Item("15").Click();

                            tb1.Enabled = false;
                            tb3.Enabled = false;
                            tb2.Enabled = false;
                            tb4.Enabled = false;
                            tb2.Visible = false;
                            tb4.Visible = false;
                            // tbxDHidDe holds the key of the linked document. It is shown and
                            // enabled only long enough to clear it.
                            te5.Visible = true;
                            te5.Enabled = true;

                            EditText def = (SAPbouiCOM.EditText)te5.Specific;
                            def.Value = "";


                            // Focus returns to the saved item, so the hidden key field is no
                            // longer focused and can be disabled.
                            itemEvent.CurrentForm.ActiveItem = focused;

                            te5.Enabled = false;
                            te5.Visible = false;
                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles the result of a linked-document list. The UID must be one of the listed IDs, and
        /// the event must carry selected objects, which may be null.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                if (new string[] { "DORBEFEN_ManufacOrd",
                                   "DORBEFEN_ManufacOrd2",
                                   "DORBEFEN_Complaint",
                                   "DORBEFEN_Complaint2",
                                    "DORBEFEN_QCTest",
                                    "DORBEFEN_QCTest2",
                                     "DORBEFEN_NcmrTrans",
                                     "DORBEFEN_NcmrTrans2",
                                        "DORBEFEN_AdditionalBatch",
                                     "DORBEFEN_AdditonalBatch2",
                                      "DORBEFEN_VehInsp",
                                     "DORBEFEN_VehInsp2"   }.Contains(itemEvent.CFL_Event.ChooseFromListUID))
                {
                    if (itemEvent.CFL_Event.SelectedObjects != null)
                    {
                        string field = null;
                        string field2 = null;

                        // Additional batch lists store Code and show U_DistNumber; all others
                        // store DocEntry and show DocNum. For example, a QC test pick shows its
                        // DocNum in tbxDspBoat and keeps its DocEntry in tbxDHidDe.
                        if (itemEvent.CFL_Event.ChooseFromListUID == "DORBEFEN_AdditonalBatch2")
                            field = "Code";
                        else
                            field = "DocEntry";
                        field2 = itemEvent.CFL_Event.ChooseFromListUID == "DORBEFEN_AdditonalBatch2" ? "U_DistNumber" : "DocNum";

                        // Only the first selected row is used.
                        var item = itemEvent.CFL_Event.SelectedObjects.GetValue(field, 0);
                        var item2 = itemEvent.CFL_Event.SelectedObjects.GetValue(field2, 0);
                        var type = itemEvent.ItemUID;

                        try
                        {
                            Items items2 = itemEvent.CurrentForm.Items;
                            Form frm = itemEvent.CurrentForm;
                            itemEvent.CurrentForm.Freeze(true);

                            Item item3 = items2.Item("tbxDspBoat");
                            SAPbouiCOM.EditText edit = (SAPbouiCOM.EditText)item3.Specific;

                            // The display field is enabled just to accept the number, then
                            // disabled again at the end, after focus has moved away.
                            item3.Enabled = true;
                            edit.Value = item2.ToString();


                            if (frm.Items.Item("9").Enabled)
                                frm.Items.Item("9").Click();
                            else
                                frm.Items.Item("15").Click();




                            Item item4 = items2.Item("tbxDHidDe");

                            // A new linked document clears any operation and resource chosen
                            // earlier, as the combo handler does.
                            var tb1 = itemEvent.CurrentForm.Items.Item("tbxopr");
                            var tb2 = itemEvent.CurrentForm.Items.Item("tbxDHidO");

                            var tb3 = itemEvent.CurrentForm.Items.Item("tbxrsc");
                            var tb4 = itemEvent.CurrentForm.Items.Item("tbxDHidR");


                            var te1 = tb1.Specific as SAPbouiCOM.EditText;
                            var te2 = tb2.Specific as SAPbouiCOM.EditText;
                            var te3 = tb3.Specific as SAPbouiCOM.EditText;
                            var te4 = tb4.Specific as SAPbouiCOM.EditText;

                            var lineNumO = 0;
                            var operationCode = "";


                            tb1.Enabled = true;
                            tb3.Enabled = true;
                            tb4.Visible = true;
                            tb2.Visible = true;
                            tb4.Enabled = true;
                            tb2.Enabled = true;
                            te1.Value = operationCode;
                            te2.Value = lineNumO.ToString();
                            te3.Value = "";
                            te4.Value = "0";

                            if (itemEvent.CurrentForm.Items.Item("9").Enabled)
                                itemEvent.CurrentForm.Items.Item("9").Click();
                            else
                                itemEvent.CurrentForm.Items.Item("15").Click();

                            tb1.Enabled = false;
                            tb3.Enabled = false;
                            tb2.Enabled = false;
                            tb4.Enabled = false;
                            tb2.Visible = false;
                            tb4.Visible = false;
                            // The hidden key field is shown and enabled just long enough to take
                            // the key. The click on item "15" then moves focus away so it can be
                            // hidden again.
                            item4.Visible = true;
                            item4.Enabled = true;

                            SAPbouiCOM.EditText def = (SAPbouiCOM.EditText)item4.Specific;
                            def.Value = item.ToString();

                            items2.Item("15").Click();



                            item4.Enabled = false;
                            item4.Visible = false;

                                item3.Enabled = false;

                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Accepts only events from form type 651.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 651;
        }
    }
}
