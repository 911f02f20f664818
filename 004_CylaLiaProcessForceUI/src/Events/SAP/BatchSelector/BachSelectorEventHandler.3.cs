/*
 * Extends the SAP batch selection form (form type 41) so it can open the add-on's own batch
 * generator instead of SAP's standard batch creation. The generator is opened either by pressing
 * item "36" or by choosing from combo "234000002", depending on the user's licence. On load, the
 * form receives the batch data prepared by BatchGeneratorMenuEventHandler and a "ChildUID" slot.
 * Once a generator form is opened, its UID is stored in that slot so that activating or closing
 * the selector moves focus back to that child. Static flags carry state between the Before and
 * After halves of item and combo events, and they are shared by every open form of type 41.
 */
using CylaLia.ProcessForce.UI.Events.SAP.BatchEventHandlingMacros;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Forms.Custom.GenerateBatches;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
using System.Globalization;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Licencing;
using CylaLia.Core.DI.DataObjects.Master;
using CylaLia.ProcessForce.UI.Events.SAP.BatchSelector;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchSelector
{
    [EnableEvent("41")]
    partial class BachSelectorEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Set when combo entry 2 re-selects entry 0 in code, so that the next entry-0 pass goes
        /// through the standard SAP path once instead of opening the add-on generator.
        /// </summary>
        private static bool IsOpenStandardSAPMechanism = false;
        /// <summary>
        /// Marks that SAP's own batch creation is about to run for this form, together with
        /// ParentFormUID and ParentFormType. These are set in the Before handlers, and pressing
        /// "36" clears them again in OnItemPressedAfter.
        /// </summary>
        private static bool OpenGenerateBatches = false;
        private static string ParentFormUID = "";
        private static string ParentFormType = "";

        /// <summary>
        /// Document LineNum of the row selected in matrix "35" when combo entry 2 was chosen.
        /// </summary>
        private static int SelectedDocLineNum = 0;



        /// <summary>
        /// While a generator form recorded in "ChildUID" exists, closing the selector brings that
        /// child to the front and cancels the close. If Forms.Item or Select throws, the exception
        /// is swallowed before SetBubbleEvent(false) runs, so the close proceeds.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
                string ChildUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;

                if (!string.IsNullOrEmpty(ChildUID))
                {
                    ConnectionHolder.Application.Forms.Item(ChildUID).Select();
                    SetBubbleEvent(false);
                }
            }
            catch

            {
            }
        }

        /// <summary>
        /// Each time the selector is activated while a child is recorded, focus is pushed back to
        /// the child, which keeps the generator in front until it is closed.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                string ChildUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value;
                if (!string.IsNullOrEmpty(ChildUID))
                {
                    SetBubbleEvent(false);

                    ConnectionHolder.Application.Forms.Item(ChildUID).Select();
                }
            }

            catch

            {
            }
        }
        /// <summary>
        /// Guards FillRevisionColumns against re-entry: writing cell values there can raise further
        /// validate events, which would otherwise start another fill.
        /// </summary>
        private static bool IsChangingRevision = false;

        /// <summary>
        /// Revision columns are filled only when the "U_Revision" column of matrix "3" is visible.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!IsChangingRevision)
            {
                Matrix ONPMatrix = itemEvent.CurrentForm.Items.Item("3").Specific;
                if (ONPMatrix.Columns.Item("U_Revision").Visible)
                    FillRevisionColumns(itemEvent);
            }
            base.OnValidateAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Both resources are registered before SAP builds the form. "ChildUID" must exist before
        /// the activate, close and OpenBatchCreator handlers read it, and the batch list is stored
        /// under this form's UID for later lookups.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("ChildUID", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 120);
            FormDataHolder.SetResource(FormUID, "BatchData", BatchGeneratorMenuEventHandler.OnOpenBatchSelectorData);


        }
        /// <summary>
        /// A non-empty ParentFormUID2 is consumed once here: it is reset and this form is handed to
        /// BatchGeneratorMenuEventHandler as batchesFormAuto.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!string.IsNullOrEmpty(ParentFormUID2))
            {
                ParentFormUID2 = "";
                BatchGeneratorMenuEventHandler.batchesFormAuto = itemEvent.CurrentForm;
            }
            Item cb2 = itemEvent.CurrentForm.Items.Item("234000002");
            ComboBox combo = ((ComboBox)(cb2.Specific));
            // Appends an extra entry to the batch-creation combo, keyed by
            // StandardSAPOptionInCombo, with a translated description.
            combo.ValidValues.Add(StandardSAPOptionInCombo, Translation.GetTranslatedMessage("DORBEFEN_StandardSapBatchCreation"));

        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "36")
            {
                // The listed licence names and trial mode open the add-on generator and cancel
                // SAP's handling of "36". Any other licence lets SAP's own mechanism run, after
                // recording this form as its parent.
                string Name = PermissionsManager.ReturnUserLicence();
                if (Name == "CT_LimitedCrm" || Name == "CT_LimitedFinancial" || Name == "CT_LimitedLogistics" || Name == "CT_Professional" || PermissionsManager.TrialMode)
                {
                    OpenBatchCreator(itemEvent);
                    SetBubbleEvent(false);
                }
                else
                {

                    OpenGenerateBatches = true;
                    ParentFormUID = itemEvent.FormUID;
                    ParentFormType = "41";
                    SetBubbleEvent(true);
                }
            }
        }

        /// <summary>
        /// Clears the parent markers once SAP has finished handling the "36" press.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string ItemUID = itemEvent.ItemUID;

            switch (ItemUID)
            {
                case "36":
                    OpenGenerateBatches = false;

                    ParentFormUID = string.Empty;
                    ParentFormType = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Fills empty revision cells in matrix "3" from the batch data of the document line
        /// selected in matrix "35". The lookup always uses that selected line, not row i, so every
        /// eligible row receives the same Revision and RevisionDscRiption. The form is frozen for
        /// the whole loop, and the finally blocks release the COM objects and unfreeze it even when
        /// an exception escapes.
        /// </summary>
        private void FillRevisionColumns(PItemEvent itemEvent)
        {

            Form form = itemEvent.CurrentForm;
            DataSource oDs_ = form.DataSources;
            DBDataSources oDbDs = oDs_.DBDataSources;
            DBDataSource oDBds = oDbDs.Item("SBDR");
            Items items = form.Items;
            Matrix ONPMatrix = itemEvent.CurrentForm.Items.Item("3").Specific;
            Columns columns = ONPMatrix.Columns;

            Matrix SONMatrix = items.Item("35").Specific;
            try
            {

                form.Freeze(true);
                // Matrix rows are 1-based, so this runs from 1 through RowCount inclusive.
                for (int i = 1; i <= ONPMatrix.RowCount; i++)
                {
                    EditText nameEditText = columns.Item("2").Cells.Item(i).Specific;
                    EditText revisionEditText = columns.Item("U_Revision").Cells.Item(i).Specific;
                    EditText revisionDscriptionEditText = columns.Item("U_RevisionDesc").Cells.Item(i).Specific;

                    String itemCode = "";

                    // A row gets an item code only if its column "2" cell is active and holds a
                    // non-empty value; all other rows are skipped.
                    if (nameEditText != null)
                    {
                        if (nameEditText.Active)
                        {
                            if (nameEditText.Value != null)
                            {
                                if (!string.IsNullOrEmpty(nameEditText.Value))
                                {
                                    itemCode = nameEditText.Value;
                                }
                            }
                        }
                    }
                    try
                    {
                        if (!String.IsNullOrEmpty(itemCode))
                        {
                            // Existing values are never overwritten: a row is filled only when
                            // both the revision and its description are empty.
                            if (String.IsNullOrEmpty(revisionEditText.Value) && String.IsNullOrEmpty(revisionDscriptionEditText.Value))
                            {
                                IsChangingRevision = true;
                                try
                                {
                                    {

                                        // GetNextSelectedRow(0, …) returns the first selected
                                        // matrix row (1-based), while DBDataSource offsets are
                                        // 0-based. For example, selected row 3 is read at offset
                                        // 2.
                                        int nextrow = SONMatrix.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                                        string ItemCode = oDBds.GetValue("ItemCode", nextrow - 1).Trim();
                                        int LineNum = Convert.ToInt32(oDBds.GetValue("LineNum", nextrow - 1).Trim());
                                        if (!string.IsNullOrEmpty(ItemCode))
                                        {
                                            var data = FormDataHolder.GetResource(itemEvent.FormUID, "BatchData") as List<BatchGeneratorMenuEventHandler.BatchGenerateItem>;
                                            if (data != null)
                                            {
                                                var x = data.FirstOrDefault(p => p.ItemCode == ItemCode && p.DocLine == LineNum);
                                                if (x != null)
                                                {

                                                    // Setting cell values moves focus, so the cursor
                                                    // position is saved here and restored after both
                                                    // cells are written. Failures in this block are
                                                    // ignored.
                                                    SAPbouiCOM.CellPosition focus = ONPMatrix.GetCellFocus();
                                                    try
                                                    {

                                                        revisionEditText.Value = x.Revision;
                                                        revisionDscriptionEditText.Value = x.RevisionDscRiption;
                                                        ONPMatrix.SetCellFocus(focus.rowIndex, focus.ColumnIndex);
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    IsChangingRevision = false;
                                    
                                }

                            }
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(new object[] { revisionDscriptionEditText, revisionEditText, nameEditText });
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(new object[] { SONMatrix, columns, ONPMatrix, items, oDBds, oDbDs, oDs_ });
                form.Freeze(false);
            }
        }



        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectAfter(FormUID, ref itemEvent);

        }

        /// <summary>
        /// Handles combo "234000002"; PopUpIndicator is the index of the chosen entry. Licences are
        /// reloaded first, so a changed licence takes effect on the next selection.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectBefore(FormUID, ref itemEvent);
            if (itemEvent.ItemUID == "234000002")
            {
                PermissionsManager.LoadUserLicences();
                string Name = PermissionsManager.ReturnUserLicence();
                switch (itemEvent.PopUpIndicator)
                {
                    // Entry 0 normally opens the add-on generator under the same licence rule as
                    // button "36". If IsOpenStandardSAPMechanism was set by entry 2, the flag is
                    // cleared instead and the selection goes to the base handler.
                    case 0:

                        {
                            if (!IsOpenStandardSAPMechanism)
                            {


                                if (Name == "CT_LimitedCrm" || Name == "CT_LimitedFinancial" || Name == "CT_LimitedLogistics" || Name == "CT_Professional" || PermissionsManager.TrialMode)
                                {


                                    OpenBatchCreator(itemEvent);
                                    SetBubbleEvent(false);
                                }
                                else
                                {
                                    OpenGenerateBatches = true;
                                    ParentFormUID = itemEvent.FormUID;
                                    ParentFormType = "41";
                                }
                            }
                            else
                            {

                                IsOpenStandardSAPMechanism = false;
                                base.OnComboSelectBefore(FormUID, ref itemEvent);

                            }


                        }

                        break;
                    // Entry 1 only records this form as the parent for SAP's standard batch
                    // creation.
                    case 1:
                        OpenGenerateBatches = true;
                        ParentFormUID = itemEvent.FormUID;
                        ParentFormType = "41";
                        break;
                    // Entry 2 records the selected document line and the parent markers, raises
                    // IsOpenStandardSAPMechanism, then selects index 0 in code. If that selection
                    // re-enters this handler as entry 0, the raised flag routes it to the standard
                    // path.
                    case 2:
                        {
                            Items items = itemEvent.CurrentForm.Items;
                            Item cb2 = items.Item("234000002");

                            ComboBox combo = ((ComboBox)(cb2.Specific));
                            DBDataSource oDBds = itemEvent.CurrentForm.DataSources.DBDataSources.Item("SBDR");
                            Item ONPmatrix = items.Item("35");

                            Matrix SONMatrix = ((Matrix)(ONPmatrix.Specific));

                            try
                            {
                                ParentFormUID = itemEvent.FormUID;
                                ParentFormType = "41";
                                int nextrow = SONMatrix.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                                // Rows are 1-based and data offsets 0-based: selected row 2 reads
                                // LineNum at offset 1.
                                SelectedDocLineNum = Convert.ToInt32(oDBds.GetValue("LineNum", (nextrow - 1)).Trim());
                                OpenGenerateBatches = true;
                                IsOpenStandardSAPMechanism = true;
                                combo.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(new object[] { combo, cb2, items });
                            }
                        }
                        break;

                    // Any other entry is passed to the base handler, which was also called at the
                    // top of this method.
                    default:
                        base.OnComboSelectBefore(FormUID, ref itemEvent);
                        break;
                }
            }
        }


        /// <summary>
        /// Limits this handler to form type 41, matching the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 41;
        }

        /// <summary>
        /// Opens the add-on batch generator for the document line selected in matrix "35". Its
        /// item, warehouse and remaining quantity are read from SBDR, and the matching
        /// BatchGenerateItem is passed on. The child UID is written to "ChildUID" so that the
        /// activate and close handlers keep focus on the generator.
        /// </summary>
        private void OpenBatchCreator(PItemEvent itemEvent)
        {
            DBDataSource oDBds = itemEvent.CurrentForm.DataSources.DBDataSources.Item("SBDR");
            Matrix ONPmatrix = itemEvent.CurrentForm.Items.Item("35").Specific as Matrix;
            int nextrow = ONPmatrix.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
            int DocLineNum = Convert.ToInt32(oDBds.GetValue("LineNum", (nextrow - 1)).Trim());
            String itemCode = oDBds.GetValue("ItemCode", (nextrow - 1)).Trim();
            String whCode = oDBds.GetValue("WhseCode", (nextrow - 1)).Trim();
            double toGenerateQuantity = -1;
            // The OADM DspBUoM setting decides which quantity is used. "0" takes DocUoMQty and "1"
            // takes DocQuan; any other value leaves toGenerateQuantity at -1.
            string unitQuantity = QueryManager.ExecuteSimpleQuery<string>("", "OADM", "DspBUoM");

            if (unitQuantity == "0")
            {
                // DBDataSource values are parsed with InvariantCulture so that a stored
                // "12.500000" reads as 12.5 whatever the user's locale.
                toGenerateQuantity = Double.Parse(oDBds.GetValue("DocUoMQty", (nextrow - 1)).Trim(), System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (unitQuantity == "1")
            {
                toGenerateQuantity = Double.Parse(oDBds.GetValue("DocQuan", (nextrow - 1)).Trim(), System.Globalization.CultureInfo.InvariantCulture);
            }
        
            // Column "38" holds the quantity already generated for the selected row. Here nextrow
            // is used as a 1-based matrix row, not a data offset.
            double generatedQuan = Double.Parse(((ONPmatrix.GetCellSpecific("38", nextrow) as SAPbouiCOM.EditText).Value), CultureInfo.InvariantCulture);
            var data = FormDataHolder.GetResource(itemEvent.FormUID, "BatchData") as List<BatchGeneratorMenuEventHandler.BatchGenerateItem>;
            var x = data.FirstOrDefault(p => p.ItemCode == itemCode && p.DocLine == DocLineNum);
            if (x != null)
            {
                // The quantity left to generate is the document quantity minus what was already
                // generated. For example, DocQuan 10 with 4 in column "38" gives 6. With the -1
                // default, the same 4 gives -5.
                x.Quantity = (toGenerateQuantity - generatedQuan);
                // These static fields are assigned before LoadForm, so they are already set when
                // the generator form is built.
                GenerateBatchesForm.Data = x;
                GenerateBatchesForm.ParentFormType = GenerateBatchesForm.ParentType.SAP;
                GenerateBatchesForm.Whs = whCode;
                GenerateBatchesForm.ParentFormUID = itemEvent.FormUID;
                Form form = FormDispatcher.Dispatch("DORBEFEN_BatchGenSP").LoadForm();
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").Value = form.UniqueID;
            }
        }
    }
}
