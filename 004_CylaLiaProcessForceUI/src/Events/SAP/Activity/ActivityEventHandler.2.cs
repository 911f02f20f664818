/*
 * Extends the form of type 651 so that it can link a source document, and one of that document's
 * operations and resources. On load, an XML layout is merged into the form and the added items are
 * placed in rows aligned with existing ones. A type combo chooses which picker list the document
 * button uses. Picking a document writes its number to a visible field and its key to a hidden
 * field, then clears the operation and resource. The operation and resource buttons open a custom
 * data selector, fed by queries over the order's lines, and the selection is written back as a
 * code plus a hidden line number. The link buttons open the form of the linked document, operation
 * or resource.
 */
using System;
using System.Linq;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools.DataSelector;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.SAP.Activity
{
    /// <summary>
    /// The attribute registers the handler for event source "651", and HandleEvent further limits
    /// it to forms whose FormType is 651.
    /// </summary>
    [EnableEvent("651")]
    class ActivityEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Handles the three link buttons before the default action runs, reading their targets
        /// from the first row of the OCLG header data source.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkDspBoat")
            {
                // Type, number and key are trimmed because values read from a DBDataSource can
                // carry trailing padding, which would make the exact comparisons below fail.
                SAPbouiCOM.DBDataSource headerData = itemEvent.CurrentForm.DataSources.DBDataSources.Item("OCLG");
                string ordType = headerData.GetValue("U_DocType", 0).Trim();
                string ordNum = headerData.GetValue("U_DocNum", 0).Trim();
                string ordKey = headerData.GetValue("U_DocKey", 0).Trim();

                // At most one of these comparisons matches, and the form opens with the stored
                // key. An unrecognized type opens nothing, but the default link action is still
                // suppressed below.
                if (ordType == "DORBEFEN_ManufacOrd")
                    FormOpener.OpenDocumentForm("DORBEFEN_6", ordKey, ObjectTypes.ManufacturingOrder);
                // This compares against the spelling "DORBEFEN_AdditonalBatch", which is also the
                // value the choose-from-list handler checks. A stored type must match this text
                // exactly to open the batch form.
                if (ordType == "DORBEFEN_AdditonalBatch")
                    FormOpener.OpenMasterDataForm("DORBEFEN_85", ordKey, ObjectTypes.Serie, false);
                if (ordType == "DORBEFEN_QCTest")
                    FormOpener.OpenDocumentForm("DORBEFEN_OQCT", ordKey, ObjectTypes.QualityTest);
                if (ordType == "DORBEFEN_NcmrTrans")
                    FormOpener.OpenDocumentForm("DORBEFEN_ONTR", ordKey, ObjectTypes.NcmrTrans);
                if (ordType == "DORBEFEN_Complaint")
                    FormOpener.OpenDocumentForm("DORBEFEN_CPL", ordKey, ObjectTypes.Complaint);
                if (ordType == "DORBEFEN_VehInsp")
                    FormOpener.OpenDocumentForm("DORBEFEN_VIC", ordKey, ObjectTypes.VehInsp);
                // Stops the default link action for this button in every case, whether or not a
                // form was opened.
                SetBubbleEvent(false);
            }
            // An empty operation code opens nothing. The form that does open is given the code
            // returned by ItemUtils.Technology for the stored value, not the stored value itself.
            if (itemEvent.ItemUID == "lnkOpr")
            {
                string oprCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item("OCLG").GetValue("U_OprCode", 0).Trim();
                if (!string.IsNullOrEmpty(oprCode))
                    FormOpener.OpenMasterDataForm("DORBEFEN_14", ItemUtils.Technology.GetOperationCode("", oprCode), ObjectTypes.Operation, false);

                SetBubbleEvent(false);
            }
            // Follows the same pattern as the operation link, using the resource code and the
            // resource master data form.
            if (itemEvent.ItemUID == "lnkRsc")
            {
                string rscCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item("OCLG").GetValue("U_RscCode", 0).Trim();
                if (!string.IsNullOrEmpty(rscCode))
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", rscCode), ObjectTypes.Resource, false);

                SetBubbleEvent(false);
            }
        }


        /// <summary>
        /// Merges the added items from the Activity XML layout, then moves them into a block of
        /// rows built from the positions and sizes of existing items.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\Activity\DORBEFEN_Activity.xml", "Activity");
            Items items = itemEvent.CurrentForm.Items;
            // The row pitch is the vertical distance from item 143 to item 145. It is used to
            // stack the source, operation and resource rows.
            int interl = items.Item("145").Top - items.Item("143").Top;
            int serTop = items.Item("50").Top;
            int bheight = items.Item("50").Height;
            // The document row sits one step below item 50, and that step equals the gap between
            // items 47 and 50. For example, if 47 is at top 100 and 50 is at top 115, the document
            // row goes to 130.
            int dspBoatTop = serTop + (serTop - items.Item("47").Top);

            int dspBoatLeft = items.Item("146").Left;
            int dspBoatWidth = items.Item("146").Width;
            // Items 143 and 145 are shifted 4 pixels left before 145's left edge is read, so every
            // edit box placed from dspBoStaledLeft gets the shifted position.
            items.Item("143").Left -= 4;
            items.Item("145").Left -= 4;
            int dspBoStaledLeft = items.Item("145").Left;
            int dspBoatListedWidth = items.Item("145").Width;

            SAPbouiCOM.Item serCallsLabel = items.Item("lbServCall");
            SAPbouiCOM.Item serCallsList = items.Item("tbServCall");
            SAPbouiCOM.Item dspBoatLabel = items.Item("lblDspBoat");
            SAPbouiCOM.Item dspBoatEdit = items.Item("tbxDspBoat");
            SAPbouiCOM.Item dspBoatLink = items.Item("lnkDspBoat");
            SAPbouiCOM.Item chooseFromListDspBoat = items.Item("clfDspBoat");
 
            // Item 48's width is used for each link arrow. Each arrow is placed so that its right
            // edge touches the left edge of its edit box.
            int linkWidth = items.Item("48").Width;

            int srcTop = items.Item("148").Top;
            // Operation and resource rows follow the source row at one and two row pitches. For
            // example, with srcTop 200 and interl 15 they land at 215 and 230.
            int relOpr = srcTop + interl;
            int relRes = relOpr + interl;

            // The type label and combo take item 50's row. Labels use item 146's column and width,
            // and fields use item 145's column and width.
            serCallsLabel.Left = dspBoatLeft;
            serCallsLabel.Top = serTop;
            serCallsLabel.Width = dspBoatWidth;
            serCallsLabel.Height = bheight;

            serCallsList.Left = dspBoStaledLeft;
            serCallsList.Top = serTop;
            serCallsList.Width = dspBoatListedWidth;
            serCallsList.Height = bheight;

            ((ComboBox)serCallsList.Specific).ExpandType = BoExpandType.et_DescriptionOnly;

            // The document label and edit box use the same columns as the type row, on the row
            // computed above.
            dspBoatLabel.Left = dspBoatLeft;
            dspBoatLabel.Top = dspBoatTop;
            dspBoatLabel.Width = dspBoatWidth;
            dspBoatLabel.Height = bheight;

            dspBoatEdit.Left = dspBoStaledLeft;
            dspBoatEdit.Top = dspBoatTop;
            dspBoatEdit.Width = dspBoatListedWidth;
            dspBoatEdit.Height = bheight;

            // Link arrows are placed one pixel higher than their edit box, here and for the
            // operation and resource links.
            dspBoatLink.Top = dspBoatTop - 1;
            dspBoatLink.Width = linkWidth;
            dspBoatLink.Left = dspBoStaledLeft - linkWidth;
            dspBoatLink.Height = bheight;

            // Each picker button is a square with side bheight, placed one pixel right of the edit
            // box's right edge (dspBoStaledLeft + dspBoatListedWidth + 1).
            chooseFromListDspBoat.Top = dspBoatTop;
            chooseFromListDspBoat.Left = dspBoStaledLeft + dspBoatListedWidth + 1;
            chooseFromListDspBoat.Height = bheight;
            chooseFromListDspBoat.Width = bheight;

            // Item 50 is narrowed by 30 pixels after its height was read; its top now holds the
            // type row.
            items.Item("50").Width -= 30;

            SAPbouiCOM.Item sourceDescSet = items.Item("lbSource2");
            SAPbouiCOM.Item textSet = items.Item("tbSource");
            SAPbouiCOM.Item operLabel = items.Item("lblOpr");
            SAPbouiCOM.Item operLink = items.Item("lnkOpr");
            SAPbouiCOM.Item operEdit = items.Item("tbxopr");
            SAPbouiCOM.Item chFroLstO = items.Item("clfOpr");

            SAPbouiCOM.Item rscLabel = items.Item("lblRsc");
            SAPbouiCOM.Item rscLink = items.Item("lnkRsc");
            SAPbouiCOM.Item rscEdit = items.Item("tbxrsc");
            SAPbouiCOM.Item chFroLstR = items.Item("clfRsc");

            // The source, operation and resource rows reuse the document row's columns, widths and
            // heights, so all added fields line up in one grid.
            sourceDescSet.Top = srcTop;
            textSet.Top = srcTop;
            operLabel.Top = relOpr;
            operLink.Top = relOpr - 1;
            operEdit.Top = relOpr;
            chFroLstO.Top = relOpr;
            rscLabel.Top = relRes;
            rscLink.Top = relRes - 1;
            rscEdit.Top = relRes;
            chFroLstR.Top = relRes;

            sourceDescSet.Left = dspBoatLeft;
            rscLabel.Left = dspBoatLeft;
            operLabel.Left = dspBoatLeft;

            chFroLstR.Left = dspBoStaledLeft + dspBoatListedWidth + 1;
            chFroLstO.Left = dspBoStaledLeft + dspBoatListedWidth + 1;
            rscEdit.Left = dspBoStaledLeft;
            operEdit.Left = dspBoStaledLeft;
            textSet.Left = dspBoStaledLeft;
            rscLink.Left = dspBoStaledLeft - linkWidth;
            operLink.Left = dspBoStaledLeft - linkWidth;

            sourceDescSet.Width = dspBoatWidth;
            rscLabel.Width = dspBoatWidth;
            operLabel.Width = dspBoatWidth;

            textSet.Width = dspBoatListedWidth;
            rscEdit.Width = dspBoatListedWidth;
            operEdit.Width = dspBoatListedWidth;

            chFroLstO.Width = bheight;
            chFroLstR.Width = bheight;

            operLink.Width = linkWidth;
            rscLink.Width = linkWidth;

            textSet.Height = bheight;
            sourceDescSet.Height = bheight;
            operEdit.Height = bheight;
            rscEdit.Height = bheight;


            chFroLstO.Height = bheight;
            chFroLstR.Height = bheight;

            operLink.Height = bheight;
            rscLink.Height = bheight;


            // Unfreezes the form so the moved items are redrawn.
            itemEvent.CurrentForm.Freeze(false);
        }
        /// <summary>
        /// For the operation and resource buttons, the standard choose-from-list is always
        /// cancelled. A custom selector opens only when the linked type is DORBEFEN_ManufacOrd, the
        /// document number is not empty, and the query setup succeeds.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListBefore(FormUID, ref itemEvent);
            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            switch (cflEvent.ChooseFromListUID)
            {
                case "Opr":
                case "Rsc":
                    DataSource dataSources = itemEvent.CurrentForm.DataSources;
                    DBDataSources dbData = dataSources.DBDataSources;
                    DBDataSource header = dbData.Item("OCLG");
                    // Only the number is trimmed here; the type is trimmed in the comparison
                    // below.
                    string type = header.GetValue("U_DocType", 0);
                    string docNum = header.GetValue("U_DocNum", 0).Trim();

                    if (type.Trim() == "DORBEFEN_ManufacOrd" && !string.IsNullOrEmpty(docNum))
                    {
                        // OpenCustomCFL fills the static DataSelectorForm settings, so it has to
                        // run before DataSelectorForm.OpenForm reads them.
                        bool r = OpenCustomCFL(cflEvent.ChooseFromListUID, itemEvent.CurrentForm, header);
                        SetBubbleEvent(false);
                        if (r)
                            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.OpenForm(cflEvent.ChooseFromListUID, itemEvent, true);
                    }
                    else
                        SetBubbleEvent(false);

                    // Releases the COM wrappers for the data source objects that this handler
                    // fetched. This happens on both branches.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(header, dbData, dataSources);

                    break;
            }
        }

        /// <summary>
        /// Receives the selector result for the operation or resource picker. Nothing changes when
        /// the selection is null or empty.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.Values == null || evargs.Values.Count == 0)
                return;
            SAPbouiCOM.Form frm = ConnectionHolder.Application.Forms.Item(FormUID);

            // Freezing suppresses redraws while several items toggle state. The finally block
            // undoes it even if a step throws.
            frm.Freeze(true);

            try
            {
                SAPbouiCOM.DataSource dataSources = frm.DataSources;
                SAPbouiCOM.DBDataSources dbData = dataSources.DBDataSources;
                SAPbouiCOM.DBDataSource header = dbData.Item("OCLG");


                SAPbouiCOM.Item operEditI = frm.Items.Item("tbxopr");
                SAPbouiCOM.Item operHiddenI = frm.Items.Item("tbxDHidO");
                SAPbouiCOM.Item rscEditI = frm.Items.Item("tbxrsc");
                SAPbouiCOM.Item rscHiddenI = frm.Items.Item("tbxDHidR");


                SAPbouiCOM.EditText operEdit = (SAPbouiCOM.EditText)operEditI.Specific;
                SAPbouiCOM.EditText operHidden = (SAPbouiCOM.EditText)operHiddenI.Specific;
                SAPbouiCOM.EditText rscEdit = (SAPbouiCOM.EditText)rscEditI.Specific;
                SAPbouiCOM.EditText rscHidden = (SAPbouiCOM.EditText)rscHiddenI.Specific;

                // evargs.Type carries the ChooseFromListUID that OnChooseFromListBefore passed to
                // DataSelectorForm.OpenForm, so "Opr" and "Rsc" match the two picker UIDs.
                switch (evargs.Type)
                {
                    case "Opr":
                        // Selection is single, so only the first row is read. The cast requires
                        // U_LineNum to come back as a boxed int; any other type throws
                        // InvalidCastException.
                        int oprLine = (int)evargs.Values.First().Value["U_LineNum"];
                        string oprCode = evargs.Values.First().Value["U_OprCode"] as string;

                        // The edit boxes are enabled, and the hidden line-number boxes made
                        // visible and enabled, only for the writes below. Afterwards they go back
                        // to disabled and hidden.
                        operEditI.Enabled = true;
                        rscEditI.Enabled = true;
                        operHiddenI.Visible = true;
                        rscHiddenI.Visible = true;
                        operHiddenI.Enabled = true;
                        rscHiddenI.Enabled = true;

                        operEdit.Value = oprCode;
                        operHidden.Value = oprLine.ToString();

                        // A new operation clears the resource and sets its line to "0", because
                        // the resource list is filtered by the operation's line number.
                        rscEdit.Value = "";
                        rscHidden.Value = "0";

                        // Focus moves to item 9, or to item 15 when 9 is disabled, before these
                        // fields are disabled again. The UI API does not let the focused item be
                        // disabled.
                        if (frm.Items.Item("9").Enabled)
                            frm.Items.Item("9").Click();
                        else
                            frm.Items.Item("15").Click();

                        operEditI.Enabled = false;
                        rscEditI.Enabled = false;
                        operHiddenI.Enabled = false;
                        rscHiddenI.Enabled = false;
                        operHiddenI.Visible = false;
                        rscHiddenI.Visible = false;

                        break;
                    // A resource pick changes only the resource code and line, leaving the chosen
                    // operation as it is.
                    case "Rsc":
                        int rscLine = (int)evargs.Values.First().Value["U_LineNum"];
                        string rscCode = evargs.Values.First().Value["U_RscCode"] as string;

                        rscHiddenI.Visible = true;
                        rscHiddenI.Enabled = true;
                        rscEditI.Enabled = true;

                        rscEdit.Value = rscCode;
                        rscHidden.Value = rscLine.ToString();

                        if (frm.Items.Item("9").Enabled)
                            frm.Items.Item("9").Click();
                        else
                            frm.Items.Item("15").Click();

                        rscEditI.Enabled = false;
                        rscHiddenI.Enabled = false;
                        rscHiddenI.Visible = false;

                        break;


                }

                // Releases the COM wrappers fetched above. This runs only when the switch
                // completes without an exception.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(header, dbData, dataSources, operEditI, operHiddenI, rscEditI, rscHiddenI, rscHidden, rscEdit, operHidden, operEdit);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Dispatches on the picker UID and returns whether a selector query was prepared. Any
        /// other UID returns false, so no selector opens.
        /// </summary>
        private bool OpenCustomCFL(string type, SAPbouiCOM.Form frm, SAPbouiCOM.DBDataSource header)
        {
            switch (type)
            {
                case "Rsc":
                    return OpenResourceCFL(frm, header);

                case "Opr":
                    return OpenOperationCFL(frm, header);
            }
            return false;
        }
        /// <summary>
        /// Prepares the resource list for the operation line already stored in the header.
        /// Convert.ToInt32 throws if U_DocKey is not numeric.
        /// </summary>
        private bool OpenResourceCFL(SAPbouiCOM.Form frm, SAPbouiCOM.DBDataSource header)
        {
            int docnum = Convert.ToInt32(header.GetValue("U_DocKey", 0).Trim());
            string oprLine = header.GetValue("U_OprLineNum", 0).Trim();

            // With no operation chosen (empty or "0" line), the standard list is cancelled and
            // false is returned, so no selector opens until an operation is picked.
            if (string.IsNullOrEmpty(oprLine) || oprLine == "0")
            {
                SetBubbleEvent(false);
                return false;
            }

            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ActivityyResourceCFL");

            // The query returns the resources on the document's resource lines whose operation and
            // routing operation match the chosen operation line, together with each resource's
            // name from the resource master.
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = string.Format(@"select t0.""U_LineNum"",t0.""U_RscCode"",t2.""U_RscName"" from ""@DORBEFEN_MOR16"" t0 
inner join ""@DORBEFEN_MOR12"" t1 on t0.""U_OprCode"" = t1.""U_OprCode"" and t0.""U_RtgOprCode"" = t1.""U_RtgOprCode"" and t0.""DocEntry"" = t1.""DocEntry""
inner join ""@DORBEFEN_ORSC"" t2 on t0.""U_RscCode"" = t2.""U_RscCode""
where t0.""DocEntry"" = {0} and t1.""U_LineNum"" = {1} ", Parameters.ParseParameter(docnum), Parameters.ParseParameter(oprLine));

            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection = false;
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = frm.UniqueID;
            // Each visibility and caption entry maps to one query column in order. LineNum is
            // hidden but still returned, so OnDataSelectionAfter can read U_LineNum.
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridVisibles = new bool[] { false, true, true };
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] { "LineNum", Translation.GetTranslatedMessage("DORBEFEN_RscCode"), Translation.GetTranslatedMessage("DORBEFEN_RESOURCENAME_CFL") };

            return true;
        }
        /// <summary>
        /// Prepares the list of all operation lines on the document given by U_DocKey, with each
        /// operation's name and sequence.
        /// </summary>
        private bool OpenOperationCFL(SAPbouiCOM.Form frm, SAPbouiCOM.DBDataSource header)
        {
            int docnum = Convert.ToInt32(header.GetValue("U_DocKey", 0).Trim());
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ActivityyOperationCFL");

            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = string.Format(@"select t0.""U_LineNum"",t0.""U_OprCode"",t1.""U_OprName"",t0.""U_OprSequence"" from ""@DORBEFEN_MOR12"" t0 
inner join ""@DORBEFEN_OOPR"" t1 on t0.""U_OprCode"" = t1.""U_OprCode""
where t0.""DocEntry"" = {0}", Parameters.ParseParameter(docnum));

            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection = false;
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = frm.UniqueID;
            // Four entries match the four query columns, and the first, U_LineNum, is hidden but
            // kept for the write-back.
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridVisibles = new bool[] { false, true, true, true };
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] { "LineNum", Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprCodeColumnTitle"), Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprNameColumnTitle"), Translation.GetTranslatedMessage("DORBEFEN_GANTTChartSequence") };

            return true;
        }
        /// <summary>
        /// Empties the operation and resource codes and their hidden line numbers. It uses the same
        /// enable, focus-move and disable steps as the selection handlers, but writes "" rather
        /// than "0" to the resource line.
        /// </summary>
        public void ClearOperationResorceCombo(SAPbouiCOM.Form frm)
        {
            SAPbouiCOM.Item operEditI = frm.Items.Item("tbxopr");
            SAPbouiCOM.Item operHiddenI = frm.Items.Item("tbxDHidO");
            SAPbouiCOM.Item rscEditI = frm.Items.Item("tbxrsc");
            SAPbouiCOM.Item rscHiddenI = frm.Items.Item("tbxDHidR");

            SAPbouiCOM.EditText operEdit = (SAPbouiCOM.EditText)operEditI.Specific;
            SAPbouiCOM.EditText operHidden = (SAPbouiCOM.EditText)operHiddenI.Specific;
            SAPbouiCOM.EditText rscEdit = (SAPbouiCOM.EditText)rscEditI.Specific;
            SAPbouiCOM.EditText rscHidden = (SAPbouiCOM.EditText)rscHiddenI.Specific;

            operEditI.Enabled = true;
            rscEditI.Enabled = true;
            operHiddenI.Visible = true;
            rscHiddenI.Visible = true;
            operHiddenI.Enabled = true;
            rscHiddenI.Enabled = true;



            operEdit.Value = "";
            operHidden.Value = "";

            rscEdit.Value = "";
            rscHidden.Value = "";

            if (frm.Items.Item("9").Enabled)
                frm.Items.Item("9").Click();
            else
                frm.Items.Item("15").Click();

            operEditI.Enabled = false;
            rscEditI.Enabled = false;
            operHiddenI.Enabled = false;
            rscHiddenI.Enabled = false;
            operHiddenI.Visible = false;
            rscHiddenI.Visible = false;
        }

        /// <summary>
        /// Runs only when the type combo really changed. It resets every value that depended on the
        /// previous type and points the document button at the new type's picker list.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tbServCall" && itemEvent.ItemChanged)
            {
                // The active item is saved because the clicks below move focus. It is restored
                // before the hidden key box is disabled.
                string activeItem = itemEvent.CurrentForm.ActiveItem;
                try
                {
                    Items items = itemEvent.CurrentForm.Items;
                    itemEvent.CurrentForm.Freeze(true);
                    ComboBox comboBox = items.Item("tbServCall").Specific as ComboBox;
                    string selctedVal = comboBox.Selected.Value.Trim();
                    EditText textEdit = items.Item("tbxDspBoat").Specific as EditText;


                    // The picker list for the document button is the selected type plus "2". For
                    // example, "DORBEFEN_QCTest" gives "DORBEFEN_QCTest2", and an empty selection gives
                    // "None2".
                    string listUID = string.IsNullOrEmpty(selctedVal) ? "None2" : selctedVal + "2";
                    (items.Item("clfDspBoat").Specific as Button).ChooseFromListUID = listUID;

                    SAPbouiCOM.Item operEditI = itemEvent.CurrentForm.Items.Item("tbxopr");
                    SAPbouiCOM.Item operHiddenI = itemEvent.CurrentForm.Items.Item("tbxDHidO");
                    SAPbouiCOM.Item rscEditI = itemEvent.CurrentForm.Items.Item("tbxrsc");
                    SAPbouiCOM.Item rscHiddenI = itemEvent.CurrentForm.Items.Item("tbxDHidR");

                    SAPbouiCOM.EditText operEdit = (SAPbouiCOM.EditText)operEditI.Specific;
                    SAPbouiCOM.EditText operHidden = (SAPbouiCOM.EditText)operHiddenI.Specific;
                    SAPbouiCOM.EditText rscEdit = (SAPbouiCOM.EditText)rscEditI.Specific;
                    SAPbouiCOM.EditText rscHidden = (SAPbouiCOM.EditText)rscHiddenI.Specific;


                    // Clears the displayed document number. The hidden key box tbxDHidDe is
                    // cleared further down.
                    textEdit.Value = "";
                    SAPbouiCOM.Item hiddenDon = items.Item("tbxDHidDe");
                    var oprLine = 0;
                    var et = "";

                    operEditI.Enabled = true;
                    rscEditI.Enabled = true;
                    operHiddenI.Visible = true;
                    rscHiddenI.Visible = true;
                    operHiddenI.Enabled = true;
                    rscHiddenI.Enabled = true;



                    operEdit.Value = et;
                    operHidden.Value = oprLine.ToString();

                    rscEdit.Value = "";
                    rscHidden.Value = "0";

                    if (itemEvent.CurrentForm.Items.Item("9").Enabled)
                        itemEvent.CurrentForm.Items.Item("9").Click();
                    else
                        itemEvent.CurrentForm.Items.Item("15").Click();

                    operEditI.Enabled = false;
                    rscEditI.Enabled = false;
                    operHiddenI.Enabled = false;
                    rscHiddenI.Enabled = false;
                    operHiddenI.Visible = false;
                    rscHiddenI.Visible = false;

                    hiddenDon.Visible = true;
                    hiddenDon.Enabled = true;
                    (hiddenDon.Specific as EditText).Value = "";

                    // Restoring focus to the saved item also moves focus off tbxDHidDe, which is
                    // what allows that box to be disabled next.
                    itemEvent.CurrentForm.ActiveItem = activeItem;
                    hiddenDon.Enabled = false;
                    hiddenDon.Visible = false;
                    
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }

            }
        }

        /// <summary>
        /// Handles the document picker result for the type-specific lists named below. It stores
        /// the picked document's display number and key, and clears the operation and resource
        /// chosen for the previous document.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (new string[] { "DORBEFEN_ManufacOrd","DORBEFEN_ManufacOrd2",  "DORBEFEN_Complaint", "DORBEFEN_Complaint2",
                               "DORBEFEN_QCTest","DORBEFEN_QCTest2","DORBEFEN_NcmrTrans","DORBEFEN_NcmrTrans2",
                               "DORBEFEN_AdditionalBatch","DORBEFEN_AdditonalBatch2","DORBEFEN_VehInsp","DORBEFEN_VehInsp2"}.Contains(itemEvent.CFL_Event.ChooseFromListUID))
            {
                // A null selection returns without any change.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                {
                    return;
                }

                // For every UID in the list the key column is DocEntry. The display column is
                // U_DistNumber for "DORBEFEN_AdditonalBatch2" and DocNum for all others.
                string key = itemEvent.CFL_Event.ChooseFromListUID == "" ? "Code" : "DocEntry";
                string serDesc = itemEvent.CFL_Event.ChooseFromListUID == "DORBEFEN_AdditonalBatch2" ? "U_DistNumber" : "DocNum";
                object val = itemEvent.CFL_Event.SelectedObjects.GetValue(key, 0);
                object val2 = itemEvent.CFL_Event.SelectedObjects.GetValue(serDesc, 0); 
                string uid = itemEvent.ItemUID;

                try
                {
                    Items items = itemEvent.CurrentForm.Items;
                    SAPbouiCOM.Form frm = itemEvent.CurrentForm;

                    // The finally block always unfreezes, even when a later step throws.
                    itemEvent.CurrentForm.Freeze(true);
                    SAPbouiCOM.Item dspBoat = items.Item("tbxDspBoat");
                    SAPbouiCOM.EditText eDspBut = dspBoat.Specific as SAPbouiCOM.EditText;
                    // The document box is enabled only long enough to write the display value, and
                    // it is disabled again at the end.
                    dspBoat.Enabled = true;
                    eDspBut.Value = val2.ToString();
                    if (frm.Items.Item("9").Enabled)
                        frm.Items.Item("9").Click();
                    else
                        frm.Items.Item("15").Click();

                    SAPbouiCOM.Item hiddenDon = items.Item("tbxDHidDe");


                    SAPbouiCOM.Item operEditI = itemEvent.CurrentForm.Items.Item("tbxopr");
                    SAPbouiCOM.Item operHiddenI = itemEvent.CurrentForm.Items.Item("tbxDHidO");
                    SAPbouiCOM.Item rscEditI = itemEvent.CurrentForm.Items.Item("tbxrsc");
                    SAPbouiCOM.Item rscHiddenI = itemEvent.CurrentForm.Items.Item("tbxDHidR");

                    SAPbouiCOM.EditText operEdit = (SAPbouiCOM.EditText)operEditI.Specific;
                    SAPbouiCOM.EditText operHidden = (SAPbouiCOM.EditText)operHiddenI.Specific;
                    SAPbouiCOM.EditText rscEdit = (SAPbouiCOM.EditText)rscEditI.Specific;
                    SAPbouiCOM.EditText rscHidden = (SAPbouiCOM.EditText)rscHiddenI.Specific;


                    // Operation and resource are cleared exactly as in OnComboSelectAfter, because
                    // their line numbers belong to the previous document.
                    var oprLine = 0;
                    var et = "";

                    operEditI.Enabled = true;
                    rscEditI.Enabled = true;
                    operHiddenI.Visible = true;
                    rscHiddenI.Visible = true;
                    operHiddenI.Enabled = true;
                    rscHiddenI.Enabled = true;



                    operEdit.Value = et;
                    operHidden.Value = oprLine.ToString();

                    rscEdit.Value = "";
                    rscHidden.Value = "0";

                    if (itemEvent.CurrentForm.Items.Item("9").Enabled)
                        itemEvent.CurrentForm.Items.Item("9").Click();
                    else
                        itemEvent.CurrentForm.Items.Item("15").Click();

                    operEditI.Enabled = false;
                    rscEditI.Enabled = false;
                    operHiddenI.Enabled = false;
                    rscHiddenI.Enabled = false;
                    operHiddenI.Visible = false;
                    rscHiddenI.Visible = false;

                    // The key is written to the hidden box while it is briefly visible and
                    // enabled. Clicking item 15 then moves focus off it so it can be hidden and
                    // disabled again.
                    hiddenDon.Visible = true;
                    hiddenDon.Enabled = true;
                    SAPbouiCOM.EditText updEdit = (hiddenDon.Specific as EditText);
                    
                    updEdit.Value = val.ToString();
                    items.Item("15").Click();

                    hiddenDon.Enabled = false;
                    hiddenDon.Visible = false;
                   
                    dspBoat.Enabled = false;


                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                } 
            }
        }

        /// <summary>
        /// Limits this handler to forms whose FormType is 651 and returns false for all other
        /// forms.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 651;
        }

    }
}
