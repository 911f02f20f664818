/*
 * Prepares the item details form when it loads and supplies the layout data used to rescale it.
 * InitializeForm acts only on forms whose TypeEx matches FormTypeEx. It freezes the form, then
 * clears leftover matrix rows, sets up user fields, combo box display modes, grid columns and
 * batch-control editability. It then enforces a minimum size and fills the costing price-list
 * combo box. Failures are reported on the status bar, and the finally block always shows and
 * unfreezes the form. A static flag, IsFileDialogDisplayed, holds file-dialog state shared by
 * every instance.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetails
{
    [LoadForm(FormTypeEx, "UI/Forms/Custom/ItemDetails/DORBEFEN_ItemDetailsForm.xml", new[] { "DORBEFEN_1", "DORBEFEN_1_FROM_ITEM_MASTER" }, RequiredLicenceType.Trial, RequiredLicenceType.Engineering)]
    internal partial class ItemDetailsForm : AbstractFormInitializer
    {
        // Form type that InitializeForm filters on and that is used to look up this form's
        // registered item event, and through it the form resizer.
        public const string FormTypeEx = "DORBEFEN_ItemDetails";

        public ItemDetailsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Forms of any other type pass through untouched, so the freeze, the resizing and the
            // finally block only ever apply to this form.
            if (form.TypeEx == FormTypeEx)
            {
                try
                {
                    // Freezing keeps the many item changes below from redrawing one by one; the
                    // finally block always undoes it, even when a step throws.
                    form.Freeze(true);
                    this.SelectDefaultPanel(form);
                    // The report type is resolved from the form type with an empty first argument
                    // and the "ProcessForce" add-on name.
                    form.ReportType = CylaLia.Core.UI.Tools.ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");
                    // Menu "1283" is turned off for this form.
                    form.EnableMenu("1283", false);

                    // The document is not read or saved here; it is only passed to
                    // InitializeUserFields. The `as` cast yields null if the factory returns a
                    // different type.
                    IItemDetails document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.odtItemDetails) as IItemDetails;

                    // Matrices are emptied before user fields and columns are set up, so no rows
                    // remain from the form's XML.
                    RemoveAnyLinesIfExistsFromMatrix(form);

                    // The form is passed by reference, so InitializeUserFields can replace the
                    // form object used by every later step.
                    UDFInitializator.InitializeUserFields(document, ref form);
                    CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "idtRevMtx", new string[] { "revStsCol" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);
                    CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "idtPrpMtx", new string[] { "prpExpCol" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);

                    // Of these combos, only the two revision and development combos (inrevcbx,
                    // pldevcbx) show raw values; all others show descriptions only.
                    var values = form.Items.Item("iltscpcbx").Specific as SAPbouiCOM.ComboBox;
                    var iRevCbx = form.Items.Item("inrevcbx").Specific as SAPbouiCOM.ComboBox;
                    var devCmb = form.Items.Item("pldevcbx").Specific as SAPbouiCOM.ComboBox;
                    var prodPl = form.Items.Item("pldplmcbx").Specific as SAPbouiCOM.ComboBox;
                    var plsChnCmb = form.Items.Item("pldprmcbx").Specific as SAPbouiCOM.ComboBox;
                    var plOriCmb = form.Items.Item("pldorIcbx").Specific as SAPbouiCOM.ComboBox;
                    var plMwpCmb = form.Items.Item("pldcmwcbx").Specific as SAPbouiCOM.ComboBox;

                    plsChnCmb.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                    plOriCmb.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                    plMwpCmb.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                    devCmb.ExpandType = SAPbouiCOM.BoExpandType.et_ValueOnly;
                    values.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                    iRevCbx.ExpandType = SAPbouiCOM.BoExpandType.et_ValueOnly;
                    prodPl.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                    var invWhsMtx = form.Items.Item("invWhsMtx").Specific as SAPbouiCOM.Grid;
                    var UlineNumCol = invWhsMtx.Columns.Item("U_LineNum");
                    var Uparentitemcol = invWhsMtx.Columns.Item("U_ParentItemCode");
                    var URevisionCod = invWhsMtx.Columns.Item("U_RevisionCode");
                    var OnHandCol = invWhsMtx.Columns.Item("OnHandCol");
                    var AvailCol = invWhsMtx.Columns.Item("AvailCol");
                    var OrderCol = invWhsMtx.Columns.Item("OrderCol");
                    var CommitCol = invWhsMtx.Columns.Item("CommitCol");
                    var ComPorCol = invWhsMtx.Columns.Item("ComPorCol");

                    // The three U_ columns are hidden, and the stock-quantity columns are made
                    // read-only so users cannot edit the displayed figures.
                    UlineNumCol.Visible = false;
                    Uparentitemcol.Visible = false;
                    URevisionCod.Visible = false;
                    OnHandCol.Editable = false;
                    AvailCol.Editable = false;
                    OrderCol.Editable = false;
                    CommitCol.Editable = false;
                    ComPorCol.Editable = false;

                    var inhFrmCbx = (form.Items.Item("inhFrmCbx").Specific as SAPbouiCOM.CheckBox);
                    var batchCreationModeItem = form.Items.Item("btchCrCbx");
                    var batchCreationMode = (batchCreationModeItem.Specific as SAPbouiCOM.CheckBox);
                    var batchInfoTabItem = form.Items.Item("BCrtecom");
                    var batchInfoTab = (batchInfoTabItem.Specific as SAPbouiCOM.ComboBox);

                    batchInfoTab.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                    // Editability is tied to the inherit check box. When it is checked, both batch
                    // controls are locked. Otherwise batch creation mode is editable, and BCrtecom
                    // is editable only while batch creation mode is checked. A mode mask of -1
                    // applies the rule in every form mode.
                    if (inhFrmCbx.Checked)
                    {
                        batchCreationModeItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                        batchInfoTabItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                    }
                    else
                    {
                        batchCreationModeItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        batchInfoTabItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, batchCreationMode.Checked ? SAPbouiCOM.BoModeVisualBehavior.mvb_True : SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                    }

                    (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

                    // After the resizer updates from load, each dimension is first raised to the
                    // XML size and then to a floor of 950×600. For example, a 900×500 form with an
                    // 880×700 XML size becomes 950×700.
                    int formH = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                    int formW = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;

                    formH = formH > 600 ? formH : 600;
                    formW = formW > 950 ? formW : 950;

                    form.Resize(formW, formH);

                    // Runs last, so any exception from filling the price lists reaches the catch
                    // below, after the layout is already applied.
                    SetCostingControls(form);
                }
                catch (System.Exception e)
                {
                    // Shows the translated initialization error together with the exception text;
                    // the form is still made visible in finally.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_FormInitializationError", e.Message);
                }
                finally
                {
                    // Making the form visible in finally means a partly initialized form is still
                    // shown rather than left hidden.
                    form.VisibleEx = true;
                    form.Freeze(false);
                }
            }
        }

        // Walks every form item, but only matrix items are cleared; grids and other controls are
        // skipped.
        private void RemoveAnyLinesIfExistsFromMatrix(SAPbouiCOM.Form form)
        {
            foreach (SAPbouiCOM.Item item in form.Items)
            {
                // Each matrix has its own try, so an error on one item is swallowed and the loop
                // moves on to the next.
                try
                {
                    if (item.Type != SAPbouiCOM.BoFormItemTypes.it_MATRIX)
                        continue;
                    SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
                    while (matrix.RowCount > 0)
                    {
                        // Rows are 1-based and the last one is deleted each pass, so RowCount
                        // falls by one until it reaches 0. A matrix with 3 rows deletes rows 3, 2,
                        // then 1.
                        matrix.DeleteRow(matrix.RowCount);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        // Rebuilds the price-list combo from scratch. Item lookups happen before the try, so only
        // a failure after them reaches the finally cleanup.
        private void SetCostingControls(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var typesItem = items.Item("DCDTypeCmb");
            var typesControl = (typesItem.Specific as SAPbouiCOM.ComboBox);

            var pricesItem = items.Item("DCDPLIdCmb");
            var pricesControl = (pricesItem.Specific as SAPbouiCOM.ComboBox);
            var pricesOCombos = pricesControl.ValidValues;

            try
            {
                typesControl.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                pricesControl.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                // Removing index 0 until the count is 0 clears all existing entries, so repeated
                // initialization never duplicates them.
                while (pricesOCombos.Count > 0)
                {
                    pricesOCombos.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
                }
                // The final order is: an empty "not selected" entry, each price list keyed by its
                // numeric Id, then the fixed keys "PP" and "EP" for last purchase and last
                // evaluated price.
                List<PriceList> priceLists = ItemCostingTools.GetPriceList();
                pricesOCombos.Add("", Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_PriceListNotSelected"));
                foreach (PriceList p in priceLists)
                {
                    pricesOCombos.Add(p.Id.ToString(), p.Name);
                }
                pricesOCombos.Add("PP", Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastPurchasePrice"));
                pricesOCombos.Add("EP", Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastEvaluatedPrice"));
            }
            finally
            {
                // COM references are released in roughly the reverse order of acquisition, from
                // the valid-values collection back to the Items collection.
                Memory.ReleaseComObject(pricesOCombos);
                Memory.ReleaseComObject(pricesControl);
                Memory.ReleaseComObject(pricesItem);
                Memory.ReleaseComObject(typesControl);
                Memory.ReleaseComObject(typesItem);
                Memory.ReleaseComObject(items);
            }
        }

        // Returns the controls the form resizer rescales. Named arguments mark which entries also
        // resize columns and update spacing; the buttons, remark label, remark text box and items
        // "1" and "2" pass false.
        public override List<Control> GetScalingData()
        {
            return new List<Control>(1)
            {
                new Control("1", false),
                new Control("2", false),
                new Control("idtRevRct", true, true),
                new Control("idtInvRct", resizeColumns: true, updateSpacing: true),
                new Control("idtRevMtx", resizeColumns: true, updateSpacing: true),
                new Control("idtPrpMtx", resizeColumns: true, updateSpacing: true),
                new Control("idtClsMtx", resizeColumns: true, updateSpacing: true),
                new Control("idtPhMtx", resizeColumns: true, updateSpacing: true),
                new Control("idtGrpMtx", resizeColumns: true, updateSpacing: true),
                new Control("idtTxtMtx", resizeColumns: true, updateSpacing: true),
                new Control("idtAttMtx", resizeColumns: true, updateSpacing: true),
                new Control("AttBrwBtn", false),
                new Control("AttDspBtn", false),
                new Control("AttDelBtn", false),
                new Control("idtRmkLbl", false),
                new Control("idtRmkTbx", false),
            };
        }

        // Writes "1" into the SelFldDs user data source; this is the first step run after
        // freezing.
        private void SelectDefaultPanel(SAPbouiCOM.Form form)
        {
            // Item throws if the form has no SelFldDs user data source, and InitializeForm's catch
            // would then report the error.
            var _userSourceSelectedTab = form.DataSources.UserDataSources.Item("SelFldDs");
            _userSourceSelectedTab.Value = "1";
        }

        // Static, so the value is shared by all ItemDetailsForm instances and every open form of
        // this type.
        private static bool isFileDialogDisplayed = false;

        // A plain accessor with no extra logic; whoever sets the flag is also responsible for
        // resetting it.
        public static bool IsFileDialogDisplayed
        {
            get { return isFileDialogDisplayed; }
            set { isFileDialogDisplayed = value; }
        }

        internal class Controls
        {
            internal class Revisions
            {
                internal class Columns
                {
                }
            }
            internal class BatchDetails
            {
            }
            internal class Attachments
            {
                internal class Columns
                {
                }
            }
            internal class Classifications
            {
                internal class Columns
                {
                }
            }
            internal class Properties
            {
                internal class Columns
                {
                }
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
            internal class Origins
            {
                internal class Columns
                {
                }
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
        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }
        internal class ChooseFromLists
        {
        }
        internal class ContextMenu
        {
        }
    }
}
