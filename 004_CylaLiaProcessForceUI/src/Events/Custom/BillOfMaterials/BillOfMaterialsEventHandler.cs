/*
 * Handles item events and field validation for the DORBEFEN_OBOMCode bill of materials form. The
 * constructor sets up three things: validators that keep formula results current when quantities
 * or matrix cells change, tab data for four matrices, and the form's resize layout. After an item
 * is pressed, the handler can open the item detail form for the header item, or open a formula
 * child form seeded with the current document. Every press on this form type then switches panels.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Global;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    /// <summary>
    /// The attribute binds this handler to the DORBEFEN_OBOMCode form type, the same string used by
    /// the validator and by the check in OnItemPressedAfter.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OBOMCode")]
    internal class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        [Log(AttributeExclude =true)]
        public BillOfMaterialsEventHandler()
        {
            SortType = BoGridSortType.gst_Descending;
            FrmValidator = new FormValidator(string.Empty, ObjectTypes.BillOfMaterial, "DORBEFEN_OBOMCode");
            // Edits to Factor, Quantity or BtcSizTbx run three invokers in order. LoadFromForm
            // reads all five sections into the form object, RecalcFormulas recomputes from it, and
            // LoadToFormWithoutUIOperations writes the results back. Reading must come first so
            // the recalculation sees the edited value.
            FrmValidator.AddValidator(new string[] { "Factor", "Quantity", "BtcSizTbx" },
                new FormValidator.ItemValidator(string.Empty,
                    new FormValidator.FormValidatorInvoker("LoadFromForm", new object[] { "{FORM_OBJECT}", new string[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } }),
                    new FormValidator.FormValidatorInvoker("RecalcFormulas"),
                    new FormValidator.FormValidatorInvoker("LoadToFormWithoutUIOperations", new object[] { "{FORM_OBJECT}", new string[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } })));

            // For the Items matrix, only edits in columns col_0, Fac, Qty, formula and Scr trigger
            // the same read, recalculate and write chain.
            FrmValidator.AddValidator(new string[] { "Items" },
                new FormValidator.ItemValidator(string.Empty, new string[] { "col_0", "Fac", "Qty", "formula", "Scr" },
                new FormValidator.FormValidatorInvoker("LoadFromForm", new object[] { "{FORM_OBJECT}", new string[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } }),
                new FormValidator.FormValidatorInvoker("RecalcFormulas"),
                new FormValidator.FormValidatorInvoker("LoadToFormWithoutUIOperations", new object[] { "{FORM_OBJECT}", new string[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } }))
                );

            // CoProducts, Scraps and Phantoms share one column list, so a column added to just one
            // of them needs its own validator.
            FrmValidator.AddValidator(new string[] { "CoProducts", "Scraps", "Phantoms" },
               new FormValidator.ItemValidator(string.Empty,
                   new string[] { "col_0", "col_4", "col_6", "formula" },
                    new FormValidator.FormValidatorInvoker("LoadFromForm", new object[] { "{FORM_OBJECT}", new string[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } }),
                    new FormValidator.FormValidatorInvoker("RecalcFormulas"),
                    new FormValidator.FormValidatorInvoker("LoadToFormWithoutUIOperations", new object[] { "{FORM_OBJECT}", new string[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } })));

            // Each matrix UID is paired with a tab item and a number. Items, for example, goes
            // with tab_3 and 4.
            MtxInfo = new MatrixAdditionalInformation();
            MtxInfo.AddInformation("Items", "tab_3", 4);
            MtxInfo.AddInformation("CoProducts", "tab_1", 2);
            MtxInfo.AddInformation("Scraps", "tab_6", 7);
            MtxInfo.AddInformation("Phantoms", "tab_2", 3);
            InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout path is built from the process's current directory, so the XML is
                // found only when the program runs from its install folder. Any exception here is
                // rethrown and ends the constructor.
                this.formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\BillOfMaterials\\DORBEFEN_BillOfMaterialsForm.xml");
           }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the header section is loaded because U_ItemCode is the only value read.
                if (itemEvent.ItemUID.Equals("lnkRev"))
                {
                    Form form = itemEvent.CurrentForm; ;
                    IBillOfMaterial document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                    (document as UIUDOBean).LoadFromForm(form, new string[] { "header" });
                    string itemCode = document.U_ItemCode;
                    string code = GetCodeForItemCode(itemCode);
                    // The item detail code found for the header item is used to open the
                    // DORBEFEN_1 master data form.
                    FormOpener.OpenMasterDataForm("DORBEFEN_1", (string)code, ObjectTypes.ItemDetail, false);

                }

                if (itemEvent.ItemUID == "fbtn")
                {
                    var item_Choose = FormDispatcher.Dispatch("DORBEFEN_ACTYFrm");
                    var f = item_Choose.LoadForm(null);
                    // The child form's UID is stored on the parent form, so the parent can locate
                    // the formula form it opened.
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildForm").Value = f.UniqueID;
                    IBillOfMaterial iBillOfMaterial;
                    iBillOfMaterial = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                    (iBillOfMaterial as UIUDOBean).LoadFromForm(form);
                    // The loaded document is kept under the child's UID as the "UDO" resource. Its
                    // four formulas are then copied into the child's data sources.
                    FormDataHolder.SetResource(f.UniqueID, "UDO", iBillOfMaterial);
                    UserDataSources userDataSources = f.DataSources.UserDataSources;
                    userDataSources.Item("Formula").Value = iBillOfMaterial.U_YieldFormula;
                    userDataSources.Item("IFormula").Value = iBillOfMaterial.U_ItemFormula;
                    userDataSources.Item("SFormula").Value = iBillOfMaterial.U_ScrapFormula;
                    userDataSources.Item("Cformula").Value = iBillOfMaterial.U_CoproductFormula;
                    // FatherUID gives the child form the UID of the form that opened it.
                    userDataSources.Item("FatherUID").Value = FormUID;
                }


                // This block runs for every press on this form type, including lnkRev and fbtn, so
                // SwitchPanel always follows the actions above.
                if ("DORBEFEN_OBOMCode".Equals(itemEvent.FormTypeEx))
                {
                    Form form = this.application.Forms.Item(FormUID);
                    if (form.Mode == BoFormMode.fm_OK_MODE && new string[] { }.Contains(itemEvent.ItemUID))
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    this.SwitchPanel(ref itemEvent);
                    return;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Because the parameter is dynamic, the call to GetItemDetailCode is bound at run time.
        /// </summary>
        private string GetCodeForItemCode(dynamic itemCodeValue) => ItemDetails.GetItemDetailCode(string.Empty, itemCodeValue);
    }
}
