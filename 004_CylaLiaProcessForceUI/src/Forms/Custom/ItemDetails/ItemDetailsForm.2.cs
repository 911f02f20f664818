/*
 * Prepares the item details form when it opens. InitializeForm acts only on forms whose TypeEx
 * equals FormTypeEx. While the form is frozen it picks the default panel and sets the report type.
 * It binds user fields through a freshly created item details document, clears every matrix, and
 * sets combo box display modes, grid column visibility and the batch control editability. It then
 * resizes the form to a minimum size and fills the costing price list combo. Any failure is
 * reported on the status bar, and the finally block still shows and unfreezes the form.
 * GetScalingData gives the resizing logic its fixed list of control IDs.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using BoFormItemTypes = SAPbouiCOM.BoFormItemTypes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetails
{
    [LoadForm("UI/Forms/Custom/ItemDetails/DORBEFEN_ItemDetailsForm.xml", new string[] { "DORBEFEN_1", "DORBEFEN_1_FROM_ITEM_MASTER" }, RequiredLicenceType.ProcessForceModule, RequiredLicenceType.ProcessingModule)]
    internal partial class ItemDetailsForm : AbstractFormInitializer
    {
        // Static, so every instance of the form reads and writes the same flag.
        public static bool IsFileDialogDisplayed { get => isFileDialogDisplayed; set => isFileDialogDisplayed = value; }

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

        public ItemDetailsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Forms of any other type pass through untouched, and are neither frozen nor made
            // visible here.
            if (form.TypeEx == FormTypeEx)
            {
                try
                {
                    // Freezing stops redraws while many controls change; the finally block is what
                    // unfreezes it, even after an error.
                    form.Freeze(true);
                    SelectDefaultPanel(form);
                    form.ReportType = ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");
                    form.EnableMenu("1283", false);
                    // The document is created with an empty key and is only handed to
                    // InitializeUserFields below, which receives the form by reference.
                    IItemDetails currentItemDetailDocument = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemDetailsDocument) as IItemDetails;
                    // Matrices are emptied before user fields are initialized, so the form starts
                    // with no leftover rows from its XML or an earlier load.
                    RemoveAnyLinesIfExistsFromMatrix(form);
                    UDFInitializator.InitializeUserFields(currentItemDetailDocument, ref form);


                    // Revision status and property columns show descriptions only, not the stored
                    // codes.
                    UITools.SetExpandTypeToCombobox(form, "idtRevMtx", new string[]
                    {
                        "revStsCol"
                    }, BoExpandType.et_DescriptionOnly);

                    UITools.SetExpandTypeToCombobox(form, "idtPrpMtx", new string[]
                    {
                        "prpExpCol"
                    }, BoExpandType.et_DescriptionOnly);

                    var inRevCbx = form.Items.Item("inrevcbx").Specific as ComboBox;
                    var pldRevCbx = form.Items.Item("pldevcbx").Specific as ComboBox;
                    var pldPrmCbx = form.Items.Item("pldplmcbx").Specific as ComboBox;
                    var pldPrrCbx = form.Items.Item("pldprmcbx").Specific as ComboBox;
                    var pldOrIcbx = form.Items.Item("pldorIcbx").Specific as ComboBox;
                    pldPrmCbx.ExpandType = BoExpandType.et_DescriptionOnly;
                    pldPrrCbx.ExpandType = BoExpandType.et_DescriptionOnly;
                    pldOrIcbx.ExpandType = BoExpandType.et_DescriptionOnly;
                    // Unlike the other combos, the two revision combos show the stored value
                    // rather than its description.
                    inRevCbx.ExpandType = BoExpandType.et_ValueOnly;
                    pldRevCbx.ExpandType = BoExpandType.et_ValueOnly;

                    Grid grid = form.Items.Item("invWhsMtx").Specific as Grid;
                    var lineNumCol = grid.Columns.Item("U_LineNum");
                    var pItemCol = grid.Columns.Item("U_ParentItemCode");
                    var revCol = grid.Columns.Item("U_RevisionCode");
                    var OnHandCol = grid.Columns.Item("OnHandCol");
                    var AvailCol = grid.Columns.Item("AvailCol");
                    var OrderCol = grid.Columns.Item("OrderCol");
                    var CommitCol = grid.Columns.Item("CommitCol");
                    var ComPorCol = grid.Columns.Item("ComPorCol");
                    // Line number, parent item and revision columns stay in the grid's data but
                    // are hidden, and the five stock quantity columns are read-only.
                    lineNumCol.Visible = false;
                    pItemCol.Visible = false;
                    revCol.Visible = false;
                    OnHandCol.Editable = false;
                    AvailCol.Editable = false;
                    OrderCol.Editable = false;
                    CommitCol.Editable = false;
                    ComPorCol.Editable = false;

                    var iHcCBX = form.Items.Item("inhFrmCbx").Specific as CheckBox;
                    Item bCrItem = form.Items.Item("btchCrCbx");
                    var BCrCBX = bCrItem.Specific as CheckBox;
                    Item bCrtecomItem = form.Items.Item("BCrtecom");
                    var BCrtecom = bCrtecomItem.Specific as ComboBox;
                    BCrtecom.ExpandType = BoExpandType.et_DescriptionOnly;
                    // When the inherit checkbox is checked, both batch controls are locked.
                    // Otherwise the batch checkbox is editable, and the batch combo is editable
                    // only if that checkbox is already checked.
                    if (iHcCBX.Checked == true)
                    {
                        bCrItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        bCrtecomItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                    }
                    else
                    {
                        bCrItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        bCrtecomItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BCrCBX.Checked ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                    }


                    (Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

                    // The resizer has already applied its on-load layout; the size is then raised
                    // to at least the XML size and at least 600 by 950. Example: height 500 with
                    // XML height 550 gives 550, then 600; width 1000 with XML width 900 stays
                    // 1000.
                    var newHeight = (form.Height < originalXmlHeight ? originalXmlHeight : form.Height);
                    var newWidth = (form.Width < originalXmlWidth ? originalXmlWidth : form.Width);
                    newHeight = newHeight > 600 ? newHeight : 600;
                    newWidth = newWidth > 950 ? newWidth : 950;
                    form.Resize(newWidth, newHeight);
                    // Runs last, so the price list combo is only filled if every earlier step
                    // succeeded.
                    SetCostingControls(form);
                }
                catch (Exception ex)
                {
                    // Setup stops at the failing step; the exception message is passed along with
                    // a translation key, and the finally block still shows the form.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_FormInitializationError", ex.Message);
                }
                finally
                {
                    form.VisibleEx = true;
                    form.Freeze(false);
                }
            }
        }
        // Walks every form item and, for each matrix, deletes rows from the last one down until
        // RowCount is 0. Example: with 3 rows it deletes row 3, then 2, then 1. An exception on
        // one item is swallowed, so the remaining items are still processed.
        private void RemoveAnyLinesIfExistsFromMatrix(Form form)
        {
            foreach (Item item in form.Items)
            {
                try
                {
                    if (item.Type == BoFormItemTypes.it_MATRIX)
                    {
                        Matrix matrix = item.Specific as Matrix;
                        while (matrix.RowCount > 0)
                        {
                            matrix.DeleteRow(matrix.RowCount);
                        }

                    }
                }
                catch (Exception)
                {
                }
                
            }
        }
        // Sets both costing combos to show descriptions, then rebuilds the price list combo's
        // values from scratch. The list starts with a blank "not selected" entry, followed by one
        // entry per price list (id as value, name as description), then "PP" and "EP" at the end.
        // Example: two price lists give five entries.
        private void SetCostingControls(Form form)
        {
            Items items = form.Items;
            Item dcdTypeCmbItem = items.Item("DCDTypeCmb");
            ComboBox dcdTypeCmb = (ComboBox)dcdTypeCmbItem.Specific;
            Item dcdPlIdCmbItem = items.Item("DCDPLIdCmb");
            ComboBox dcdPlIdCmb = (ComboBox)dcdPlIdCmbItem.Specific;
            ValidValues dcdPlIdCmbValidValues = dcdPlIdCmb.ValidValues;
            try
            {
                dcdTypeCmb.ExpandType = BoExpandType.et_DescriptionOnly;
                dcdPlIdCmb.ExpandType = BoExpandType.et_DescriptionOnly;
                // Always removes index 0 until the count reaches 0, which clears the list
                // regardless of how many values it had.
                while (dcdPlIdCmbValidValues.Count != 0)
                {
                    dcdPlIdCmbValidValues.Remove(0, BoSearchKey.psk_Index);
                }
                List<PriceList> priceLists = ItemCostingTools.GetPriceList();
                dcdPlIdCmbValidValues.Add("", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_PriceListNotSelected"));
                foreach (PriceList priceList in priceLists)
                {
                    dcdPlIdCmbValidValues.Add(priceList.Id.ToString(), priceList.Name);
                }
                dcdPlIdCmbValidValues.Add("PP", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastPurchasePrice"));
                dcdPlIdCmbValidValues.Add("EP", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastEvaluatedPrice"));
            }
            finally
            {
                // The finally block releases every COM wrapper taken above, even when filling the
                // list throws.
                Core.DI.Tools.Memory.ReleaseComObject(dcdPlIdCmbValidValues);
                Core.DI.Tools.Memory.ReleaseComObject(dcdPlIdCmb);
                Core.DI.Tools.Memory.ReleaseComObject(dcdPlIdCmbItem);
                Core.DI.Tools.Memory.ReleaseComObject(dcdTypeCmb);
                Core.DI.Tools.Memory.ReleaseComObject(dcdTypeCmbItem);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        // Returns sixteen controls identified by unique ID. Buttons "1" and "2", the attachment
        // buttons and the remarks controls get a single false flag, while the rectangles and
        // matrices get two true flags.
        public override List<Control> GetScalingData()
        {
            return new List<Control>()
            {
                new Control("1",false),
                new Control("2",false),
                new Control("idtRevRct",true,true),
                new Control("idtInvRct",true,true),
                new Control("idtRevMtx",true,true),
                new Control("idtPrpMtx",true,true),
                new Control("idtClsMtx",true,true),
                new Control("idtPhMtx",true,true),
                new Control("idtGrpMtx",true,true),
                new Control("idtTxtMtx",true,true),
                new Control("idtAttMtx",true,true),
                new Control("AttBrwBtn",false),
                new Control("AttDspBtn",false),
                new Control("AttDelBtn",false),
                new Control("idtRmkLbl",false),
                new Control("idtRmkTbx",false)
            };
        }

        private void SelectDefaultPanel(Form form)
        {
            // Writes "1" into the SelFldDs user data source; it runs first in initialization.
            form.DataSources.UserDataSources.Item("SelFldDs").Value = "1";
        }

        // Scans the form items in order and stops at the first whose UniqueID equals uniqueId. It
        // returns false when nothing matches, including when the form has no items.
        private bool IsObjectAlive(Form form, string uniqueId)
        {
            bool isAlive = false;
            foreach (SAPbouiCOM.Item item in form.Items)
            {
                if (item.UniqueID == uniqueId)
                {
                    isAlive = true;
                    break;
                }
            }
            return isAlive;
        }
    }
}
