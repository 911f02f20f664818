/*
 * Sets up the bill-of-materials form handler and responds to item presses on its form. The
 * constructor registers validators. When the listed header fields or matrix columns are validated,
 * each validator reads the whole document from the form, recalculates its formulas and writes the
 * results back. The constructor also pairs each matrix with a tab and loads resize info. Item
 * presses can open the revision form for the header item, or open a yield form that receives the
 * loaded document and its formulas. On the bill-of-materials form type, a tab click moves an
 * OK-mode form to update mode before panels are switched.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;
using System.Linq;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    internal partial class BillOfMaterialsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public BillOfMaterialsEventHandler()
        {
            this.SortType = BoGridSortType.gst_Descending;

            // Validators are bound to the DORBEFEN_OBOMCode form type and BillOfMaterial
            // documents. Each chain below runs three steps in order: load the header and four
            // matrix sections from the form, run RecalcFormulas, then write the same sections
            // back.
            FrmValidator = new CylaLia.ProcessForce.API.UI.Tools.FormValidator(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterial, "DORBEFEN_OBOMCode");
            // The header fields Factor, Quantity and BtcSizTbx are registered without a column
            // list, unlike the matrix validators that follow.
            FrmValidator.AddValidator(new[] { "Factor", "Quantity", "BtcSizTbx" }, new CylaLia.ProcessForce.API.UI.Tools.FormValidator.ItemValidator(String.Empty, new[]{
                new CylaLia.ProcessForce.API.UI.Tools.FormValidator.FormValidatorInvoker("LoadFromForm", new object[]{"{FORM_OBJECT}",new[]{"header",
                    "Items",
                    "Scraps",
                    "Phantoms",
                    "CoProducts"} }),
                    new CylaLia.ProcessForce.API.UI.Tools.FormValidator.FormValidatorInvoker("RecalcFormulas"),
                    new CylaLia.ProcessForce.API.UI.Tools.FormValidator.FormValidatorInvoker("LoadToFormWithoutUIOperations",new object[]{"{FORM_OBJECT}",new []{"header",
                    "Items",
                    "Scraps",
                    "Phantoms",
                    "CoProducts" } })}));

            // The Items matrix triggers the chain only for the listed columns. Scr appears only in
            // this set.
            FrmValidator.AddValidator(new[] { "Items" }, new CylaLia.ProcessForce.API.UI.Tools.FormValidator.ItemValidator(String.Empty, new[] { "col_0", "Fac", "Qty", "formula", "Scr" }, new[]{
                new CylaLia.ProcessForce.API.UI.Tools.FormValidator.FormValidatorInvoker("LoadFromForm", new object[]{"{FORM_OBJECT}",new[]{"header",
                    "Items",
                    "Scraps",
                    "Phantoms",
                    "CoProducts"} }),
                    new CylaLia.ProcessForce.API.UI.Tools.FormValidator.FormValidatorInvoker("RecalcFormulas"),
                    new CylaLia.ProcessForce.API.UI.Tools.FormValidator.FormValidatorInvoker("LoadToFormWithoutUIOperations",new object[]{"{FORM_OBJECT}",new []{"header",
                    "Items",
                    "Scraps",
                    "Phantoms",
                    "CoProducts" } })}));
            // CoProducts, Scraps and Phantoms share one column set and the same recalculation
            // chain.
            FrmValidator.AddValidator(new[] { "CoProducts", "Scraps", "Phantoms" }, new CylaLia.ProcessForce.API.UI.Tools.FormValidator.ItemValidator(String.Empty, new[] { "col_0", "col_4", "col_6", "formula" }, new[]{
                new CylaLia.ProcessForce.API.UI.Tools.FormValidator.FormValidatorInvoker("LoadFromForm", new object[]{"{FORM_OBJECT}",new[]{"header",
                    "Items",
                    "Scraps",
                    "Phantoms",
                    "CoProducts"} }),
                    new CylaLia.ProcessForce.API.UI.Tools.FormValidator.FormValidatorInvoker("RecalcFormulas"),
                    new CylaLia.ProcessForce.API.UI.Tools.FormValidator.FormValidatorInvoker("LoadToFormWithoutUIOperations",new object[]{"{FORM_OBJECT}",new []{"header",
                    "Items",
                    "Scraps",
                    "Phantoms",
                    "CoProducts" } })}));

            // Each matrix is paired with the tab folder that holds it and a number. tab_4 gets no
            // matrix here.
            MtxInfo = new MatrixAdditionalInformation();
            MtxInfo.AddInformation("Items", "tab_3", 4);
            MtxInfo.AddInformation("CoProducts", "tab_1", 2);
            MtxInfo.AddInformation("Scraps", "tab_6", 7);
            MtxInfo.AddInformation("Phantoms", "tab_2", 3);
            this.InitializeFormResizeInfo();

            this.formRestoreAdjHelper = new ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The resize layout is read from the form definition XML under the application
            // installation directory.
            this.formresizer = new FormResizeInfo(CylaLia.ProcessForce.API.GlobalSettings.ApplicationInstallationDirectory + "\\UI\\Forms\\Custom\\BillOfMaterials\\DORBEFEN_BillOfMaterialsForm.xml");
        }

        public override void OnItemPressedAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            // The revision link loads only the header section, which holds the item code. That
            // code is mapped to a detail code, which is the key used to open the revision master
            // data form.
            if (itemEvent.ItemUID.Equals("lnkRev"))
            {
                Form form = itemEvent.CurrentForm;
                var billOfMaterial = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.BillOfMaterial) as API.Documents.BillOfMaterials.IBillOfMaterial;
                billOfMaterial.LoadFromForm(form, new[] { "header" });
                String ItemCode = billOfMaterial.U_ItemCode;
                String Code = GetCodeForItemCode(ItemCode);
                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", Code, API.Core.ObjectTypes.BillOfMaterialRevision, false);
            }

            if (itemEvent.ItemUID == "fbtn")
            {
                // The yield form is opened first so its UniqueID can be stored in this form's
                // ChildForm data source, linking parent to child.
                var formyield = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_ACTYFrm").LoadForm();
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildForm").Value = formyield.UniqueID;

                var billOfMaterial = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.BillOfMaterial) as API.Documents.BillOfMaterials.IBillOfMaterial;
                billOfMaterial.LoadFromForm(form);
                // The loaded document is handed to the yield form under its UniqueID with key UDO.
                // The four formulas and this form's UID are then copied into the yield form's user
                // data sources, giving it a way back to the parent.
                FormDataHolder.SetResource(formyield.UniqueID, "UDO", billOfMaterial);

                var uds = formyield.DataSources.UserDataSources;

                uds.Item("Formula").Value = billOfMaterial.U_YieldFormula;
                uds.Item("IFormula").Value = billOfMaterial.U_ItemFormula;
                uds.Item("SFormula").Value = billOfMaterial.U_ScrapFormula;
                uds.Item("CFormula").Value = billOfMaterial.U_CoproductFormula;
                uds.Item("FatherUID").Value = FormUID;
            }
            // This check is not chained with else to the ones above, so presses on lnkRev or fbtn
            // also reach it when the form type matches.
            if ("DORBEFEN_OBOMCode".Equals(itemEvent.FormTypeEx))
            {
                var form = application.Forms.Item(FormUID);
                if (form.Mode == BoFormMode.fm_OK_MODE)
                {
                    // Clicking any listed tab on an OK-mode form sets update mode. Forms in other
                    // modes keep their mode.
                    if (new[] { "tab_1", "tab_2", "tab_3", "tab_4", "tab_6" }.Contains(itemEvent.ItemUID))
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                // SwitchPanel runs for every press on this form type, whichever item was pressed.
                this.SwitchPanel(ref itemEvent);
                return;
            }
        }

        /// <summary>
        /// Because the parameter is dynamic, the GetItemDetailCode overload is chosen at run time
        /// from the actual value passed.
        /// </summary>
        private string GetCodeForItemCode(dynamic itemCodeValue)
        {
            return API.Tools.ItemUtils.ItemDetails.GetItemDetailCode(String.Empty, itemCodeValue);
        }
    }
}
