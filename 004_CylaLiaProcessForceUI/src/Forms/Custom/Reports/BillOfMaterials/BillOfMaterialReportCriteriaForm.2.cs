/*
 * Sets up the bill-of-materials report criteria form; its attribute names the XML layout, two form
 * type ids and two licence types. InitializeForm seeds per-form state in FormDataHolder. It then
 * fills four filter combo boxes, each starting on "All": item groups come from table OITB, and
 * revision status, default flag and MRP default flag come from fixed code lists.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Reports.BillOfMaterials
{
    [LoadForm("UI/Forms/Custom/Reports/BillOfMaterials/DORBEFEN_BillOfMaterialReportCriteriaForm.xml", new String[] { "DORBEFEN_BOMREPCR", "DORBEFEN_BOMREPCR2" },
     RequiredLicenceType.BasicPlanningPlus,
     RequiredLicenceType.ClassicPlanningPlus)]
    class BillOfMaterialReportCriteriaForm : AbstractFormInitializer
    {
        public BillOfMaterialReportCriteriaForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // State is keyed by the form's UniqueID, so each open form has its own copy; setting
            // the guard to false and the child uid to empty gives later readers of these keys a
            // defined starting value.
            FormDataHolder.SetResource(form.UniqueID, "modalityGuard", false);
            FormDataHolder.SetResource(form.UniqueID, "childFormUid", string.Empty);
            // The property description field starts with the translated "ignore" text, so no item
            // property filter appears to be set.
            form.DataSources.UserDataSources.Item("PrpDesc").ValueEx = Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore");
            var cmbItemGrp = form.Items.Item("cmb_ItmGr").Specific as ComboBox;
            // Only descriptions show in the dropdown, while selection still works on the stored
            // value.
            cmbItemGrp.ExpandType = BoExpandType.et_DescriptionOnly;
            cmbItemGrp.ValidValues.Add("All", "All");
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "OITB";
            qm.SetSimpleResultFields("ItmsGrpCod", "ItmsGrpNam");
            // The empty parameter string runs the query unfiltered, returning every item group
            // code and name.
            using (var odbcResult = qm.ExecuteSimpleParameters(""))
            {
                // Rows are walked by count; without MoveNext each pass would read the same row
                // again.
                for (int i = 0; i < odbcResult.RecordCount; i++)
                {
                    dynamic id = odbcResult.Fields.Item("ItmsGrpCod").Value;
                    dynamic value = odbcResult.Fields.Item("ItmsGrpNam").Value;
                    // The group code becomes the stored value and the group name the shown
                    // description.
                    cmbItemGrp.ValidValues.Add(id, value);
                    odbcResult.MoveNext();
                }
            }
            // The item group filter starts on "All".
            cmbItemGrp.Select("All", BoSearchKey.psk_ByValue);
            var cmbRevStatus = form.Items.Item("cmb_RevSt").Specific as ComboBox;
            cmbRevStatus.ExpandType = BoExpandType.et_DescriptionOnly;
            cmbRevStatus.ValidValues.Add("All", "All");
            // Short status codes are the stored values; the longer words are only shown.
            cmbRevStatus.ValidValues.Add("ACT", "Active");
            cmbRevStatus.ValidValues.Add("BPO", "Being Phased Out");
            cmbRevStatus.ValidValues.Add("ENG", "Engineering");
            cmbRevStatus.ValidValues.Add("OBS", "Obsolete");
            cmbRevStatus.Select("All", BoSearchKey.psk_ByValue);

            var cmbIsDefault = form.Items.Item("cmb_IsDflt").Specific as ComboBox;
            cmbIsDefault.ExpandType = BoExpandType.et_DescriptionOnly;
            cmbIsDefault.ValidValues.Add("All", "All");
            // The filter stores Y or N, and "All" means no restriction.
            cmbIsDefault.ValidValues.Add("Y", "Yes");
            cmbIsDefault.ValidValues.Add("N", "No");
            cmbIsDefault.Select("All", BoSearchKey.psk_ByValue);

            var cmbIsMRPDefault = form.Items.Item("cmb_IsMrpD").Specific as ComboBox;
            cmbIsMRPDefault.ExpandType = BoExpandType.et_DescriptionOnly;
            cmbIsMRPDefault.ValidValues.Add("All", "All");
            cmbIsMRPDefault.ValidValues.Add("Y", "Yes");
            cmbIsMRPDefault.ValidValues.Add("N", "No");
            cmbIsMRPDefault.Select("All", BoSearchKey.psk_ByValue);
        }
    }
}
