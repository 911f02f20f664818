/*
 * Sets up the item-details form when it loads, and supplies the resizing list and a few helpers
 * used around it. InitializeForm acts only on forms of this initializer's own type. It freezes the
 * form, sets the default panel, clears leftover matrix rows and binds user fields. It then sets
 * combobox display modes, hides or locks inventory grid columns and decides whether the
 * batch-creation controls can be edited. Last, it enforces a minimum size and rebuilds the costing
 * price-list combo. Any exception becomes a status-bar message, and the form is always shown and
 * unfrozen at the end.
 */
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.AddOn;
using CylaLia.ProcessForce.Database.CommonTools;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.SAP;
using CylaLia.ProcessForce.API.Common;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.ProcessForce.Database.Tools.Texts;
using CylaLia.ProcessForce.Licensing;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetails
{
    [LoadForm("UI/Forms/Custom/ItemDetails/DORBEFEN_ItemDetailsForm.xml", new[]
    {
        "DORBEFEN_1", "DORBEFEN_1_FROM_ITEM_MASTER"
    }, RequiredLicenceType.Production)]
    internal partial class ItemDetailsForm : AbstractFormInitializer
    {
        public ItemDetailsForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // The check comes before the try block, so for any other form type nothing runs, not
            // even the finally block that shows and unfreezes the form.
            if (form.TypeEx != FormTypeEx)
                return;
            try
            {
                // Freezing stops redraws while dozens of properties change; the finally block
                // undoes it even when a step throws.
                form.Freeze(true);

                SelectDefaultPanel(form);
                form.ReportType = ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");
                form.EnableMenu("1283", false);
                // An empty ItemDetails document from the factory is used only as the source of
                // user-defined field definitions; `as` gives null if the factory returns another
                // type.
                IItemDetails doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;

                // Always remove any lines from the matrix, in Single mode the last line with empty values stays in the matirx:

                RemoveAnyLinesIfExistsFromMatrix(form);
                // The form is passed by ref, so the initializer can replace the reference that
                // every later step in this method uses.
                UDFInitializator.InitializeUserFields(doc, ref form);

                // Revision-status and property-expression columns show only descriptions, not
                // their stored codes.
                UITools.SetExpandTypeToCombobox(form, "idtRevMtx", new string[] { "revStsCol" }, BoExpandType.et_DescriptionOnly);
                UITools.SetExpandTypeToCombobox(form, "idtPrpMtx", new string[] { "prpExpCol" }, BoExpandType.et_DescriptionOnly);

                Item poissonIssueItem = form.Items.Item("inrevcbx");
                SAPbouiCOM.ComboBox poissonIssueCombo = poissonIssueItem.Specific;

                Item planningIssueItem = form.Items.Item("pldevcbx");
                SAPbouiCOM.ComboBox planningIssueCombo = planningIssueItem.Specific;

                Item planningMethodItem = form.Items.Item("pldplmcbx");
                SAPbouiCOM.ComboBox planningMethodCombo = planningMethodItem.Specific;

                Item planningResourceItem = form.Items.Item("pldprmcbx");
                SAPbouiCOM.ComboBox palnningResourceCombo = planningResourceItem.Specific;

                Item planningOrderItem = form.Items.Item("pldorIcbx");
                SAPbouiCOM.ComboBox planningOrderCombo = planningOrderItem.Specific;

                // The two issue combos show stored values, while the method, resource and order
                // combos show descriptions.
                planningIssueCombo.ExpandType = BoExpandType.et_ValueOnly;
                palnningResourceCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                planningOrderCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                poissonIssueCombo.ExpandType = BoExpandType.et_ValueOnly;
                planningMethodCombo.ExpandType = BoExpandType.et_DescriptionOnly;

                var invMatrixItem = form.Items.Item("invWhsMtx");
                Grid invMatrix = invMatrixItem.Specific;

                var lineNumCol = invMatrix.Columns.Item("U_LineNum");
                var parItemCodeCol = invMatrix.Columns.Item("U_ParentItemCode");
                var invRevCol = invMatrix.Columns.Item("U_RevisionCode");

                // Line number, parent item code and revision code stay in the grid's data but are
                // hidden from the user.
                lineNumCol.Visible = false;
                parItemCodeCol.Visible = false;
                invRevCol.Visible = false;

                var isOnHandCol = invMatrix.Columns.Item("OnHandCol");
                var isAvalCol = invMatrix.Columns.Item("AvailCol");
                var isOrderCol = invMatrix.Columns.Item("OrderCol");
                var isCommitCol = invMatrix.Columns.Item("CommitCol");
                var comPorCol = invMatrix.Columns.Item("ComPorCol");
                
                // The on-hand, available, ordered, committed and ComPor columns are set
                // non-editable, so the user cannot type into them.
                isOnHandCol.Editable = false;
                isAvalCol.Editable = false;
                isOrderCol.Editable = false;
                isCommitCol.Editable = false;
                comPorCol.Editable = false;

                Item invFrmItem = form.Items.Item("inhFrmCbx");
                CheckBox invFrmCbx = invFrmItem.Specific;

                Item batchCreationItem = form.Items.Item("btchCrCbx");
                CheckBox batchCreationCbx = batchCreationItem.Specific;

                Item defaultBatchCreationItem = form.Items.Item("BCrtecom");
                SAPbouiCOM.ComboBox defaultBatchCreationCombo = defaultBatchCreationItem.Specific;
                defaultBatchCreationCombo.ExpandType = BoExpandType.et_DescriptionOnly;

                // Mode -1 applies the rule in every form mode. With inhFrmCbx checked, both batch
                // controls are locked. Otherwise the checkbox is editable, and the
                // default-creation combo is editable only while batch creation is checked: for
                // example, unchecked batch creation gives mvb_False for the combo.
                if (invFrmCbx.Checked)
                {
                    batchCreationItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                    defaultBatchCreationItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    batchCreationItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                    defaultBatchCreationItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, batchCreationCbx.Checked ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                }

                (CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as CylaLia.Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
                // Size never drops below the XML original or 950x600. Example: height 500 with
                // original 550 becomes 550, then is raised to 600; width 1000 with original 900
                // stays 1000.
                int newHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int newWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                newHeight = newHeight < 600 ? 600 : newHeight;
                newWidth = newWidth < 950 ? 950 : newWidth;
                form.Resize(newWidth, newHeight);

                // Costing setup runs last, so a failure there still leaves every earlier step
                // applied before the catch reports it.
                SetCostingControls(form);

            }
            catch (Exception ex)
            {
                // Only the exception message reaches the user; the form is still made visible by
                // the finally block.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_FormInitializationError", ex.Message);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        // For each matrix on the form, deletes rows until none remain. The try/catch wraps each
        // item, so if one item fails (for example a Specific that is not a Matrix, which makes
        // `as` yield null), the remaining items are still processed.
        private void RemoveAnyLinesIfExistsFromMatrix(SAPbouiCOM.Form form)
        {
            foreach (Item item in form.Items)
            {
                try
                {
                    if (item.Type == BoFormItemTypes.it_MATRIX)
                    {
                        Matrix matrix = item.Specific as Matrix;
                        // Rows are deleted from the last one down (RowCount is the 1-based index
                        // of the last row), so no index shifts under the loop; an empty matrix
                        // skips the loop.
                        while (matrix.RowCount > 0)
                        {
                            matrix.DeleteRow(matrix.RowCount);
                        }
                    }
                }
                catch
                {
                }
            }
        }
        // Rebuilds the price-list combo from scratch. The order is: an empty-key "not selected"
        // entry, then one entry per price list keyed by its numeric Id, then the fixed keys "PP"
        // and "EP". Clearing first means repeated calls give the same list rather than duplicates.
        private void SetCostingControls(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            Item type = items.Item("DCDTypeCmb");
            SAPbouiCOM.ComboBox cmbType = type.Specific as SAPbouiCOM.ComboBox;
            Item pl = items.Item("DCDPLIdCmb");
            SAPbouiCOM.ComboBox cmbPl = pl.Specific as SAPbouiCOM.ComboBox;
            SAPbouiCOM.ValidValues validValues = cmbPl.ValidValues;
            try
            {
                cmbType.ExpandType = BoExpandType.et_DescriptionOnly;
                cmbPl.ExpandType = BoExpandType.et_DescriptionOnly;

                // Removing index 0 until Count is zero works because each removal shifts the
                // remaining values down one place.
                while (validValues.Count != 0)
                {
                    validValues.Remove(0, BoSearchKey.psk_Index);
                }

                List<PriceList> priceLists = ItemCostingTools.GetPriceList();

                // The empty key goes first, so a blank stored value maps to the "not selected"
                // text.
                validValues.Add("", Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_PriceListNotSelected"));
                foreach (PriceList priceList in priceLists)
                {
                    validValues.Add(priceList.Id.ToString(), priceList.Name);
                }
                validValues.Add("PP", Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastPurchasePrice"));
                validValues.Add("EP", Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastEvaluatedPrice"));
            }
            finally
            {
                // Release runs in finally, so these COM references are freed even when reading
                // price lists or adding values throws; the order is the reverse of acquisition.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(validValues);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cmbPl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(pl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cmbType);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(type);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }

        }
        // Returns 16 entries; the initial capacity of 1 only sizes the first allocation.
        // Rectangles and matrices pass true with a second true flag, while the buttons and remark
        // controls pass false.
        public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            List<CylaLia.Core.UI.Resizing.Control> scalingData = new List<CylaLia.Core.UI.Resizing.Control>(1){
                new CylaLia.Core.UI.Resizing.Control("1", false),
                new CylaLia.Core.UI.Resizing.Control("2", false),
                new CylaLia.Core.UI.Resizing.Control("idtRevRct", true, true),
                new CylaLia.Core.UI.Resizing.Control("idtInvRct", true, true),
                new CylaLia.Core.UI.Resizing.Control("idtRevMtx", true, true),
                new CylaLia.Core.UI.Resizing.Control("idtPrpMtx", true, true),
                new CylaLia.Core.UI.Resizing.Control("idtClsMtx", true, true),
                new CylaLia.Core.UI.Resizing.Control("idtPhMtx", true, true),
                new CylaLia.Core.UI.Resizing.Control("idtGrpMtx", true, true),
                new CylaLia.Core.UI.Resizing.Control("idtTxtMtx", true, true),
                new CylaLia.Core.UI.Resizing.Control("idtAttMtx", true, true),
                new CylaLia.Core.UI.Resizing.Control("AttBrwBtn", false),
                new CylaLia.Core.UI.Resizing.Control("AttDspBtn", false),
                new CylaLia.Core.UI.Resizing.Control("AttDelBtn", false),
                new CylaLia.Core.UI.Resizing.Control("idtRmkLbl", false),
                new CylaLia.Core.UI.Resizing.Control("idtRmkTbx", false) };
            return scalingData;
        }

        // Writes "1" into the SelFldDs user data source; InitializeForm calls this before any
        // other setup step.
        private void SelectDefaultPanel(SAPbouiCOM.Form form)
        {
            UserDataSource ss = form.DataSources.UserDataSources.Item("SelFldDs");
            ss.Value = "1";
        }

        // Walks the form's items in order and stops at the first UniqueID match; returns false
        // when no item has that id, including on a form with no items.
        private bool IsObjectAlive(SAPbouiCOM.Form form, string uniqueId)
        {
            bool exists = false;

            System.Collections.IEnumerator ie = form.Items.GetEnumerator();

            while (ie.MoveNext())
            {
                if ((ie.Current as Item).UniqueID == uniqueId)
                {
                    exists = true;
                    break;
                }
            }
            return exists;
        }

        // Static, so one flag is shared by every ItemDetailsForm initializer and every open form,
        // not kept per form.
        public static bool IsFileDialogDisplayed
        {
            get
            {
                return isFileDialogDisplayed;
            }
            set
            {
                isFileDialogDisplayed = value;
            }
        }
    }

    internal partial class ItemDetailsForm
    {
        internal partial class Controls
        {
        }
        internal partial class DataSources
        {
        }
        internal class ChooseFromLists
        {
        }
        internal class ContextMenu
        {
        }
        internal partial class Controls
        {

            internal partial class Revisions
            {
            }

            internal class BatchDetails
            {

            }


            internal partial class Attachments
            {
            }
            internal partial class Classifications
            {

            }
            internal partial class Properties
            {
            }
            internal class Groups
            {
            }
            internal class Phrases
            {
            }
            internal class Texts
            {
            }
            internal partial class Origins
            {
            }

            internal class InventoryData
            {
            }
            internal class PlanningData
            {
            }

            internal class Costing
            {
            }
        }
        internal partial class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal partial class Controls
        {
            internal partial class Revisions
            {
                internal class Columns
                {
                }
            }


            internal partial class Attachments
            {
                internal class Columns
                {
                }
            }
            internal partial class Classifications
            {
                internal class Columns
                {
                }
            }
            internal partial class Properties
            {
                internal class Columns
                {
                }
            }
            internal partial class Origins
            {
                internal class Columns
                {
                }
            }
        }
    }
}
