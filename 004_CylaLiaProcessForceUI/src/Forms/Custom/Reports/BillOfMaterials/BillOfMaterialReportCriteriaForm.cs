/*
 * Prepares a bill of materials report criteria form when it is initialized. It keeps two per-form
 * values keyed by the form's UniqueID and puts a translated default text into the property
 * description field. It then fills four filter combo boxes and sets each one to "All". The item
 * group choices come from the OITB table, and the other three lists are fixed.
 */
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Menu.Commands;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Reports.BillOfMaterials
{
    /// <summary>
    /// The attribute ties this initializer to a form type, its XML definition, two form ids and two
    /// licence types.
    /// </summary>
    [LoadForm("DORBEFEN_BOMREPCR", "UI/Forms/Custom/Reports/BillOfMaterials/DORBEFEN_BillOfMaterialReportCriteriaForm.xml", new string[] { "DORBEFEN_BOMREPCR", "DORBEFEN_BOMREPCR2" }, RequiredLicenceType.ProcessForceOLAP, RequiredLicenceType.ProcessForce)]
    class BillOfMaterialReportCriteriaForm : AbstractFormInitializer
    {
        public BillOfMaterialReportCriteriaForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Values are stored under this form's UniqueID, so each open instance starts with its
            // own false flag and empty child form id.
            CylaLia.Core.UI.Tools.FormDataHolder.SetResource(form.UniqueID, "modalityGuard", false);
            CylaLia.Core.UI.Tools.FormDataHolder.SetResource(form.UniqueID, "childFormUid", string.Empty);
            form.DataSources.UserDataSources.Item("PrpDesc").ValueEx = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore");

            SAPbouiCOM.ComboBox cmbItmGr;
            cmbItmGr = form.Items.Item("cmb_ItmGr").Specific as SAPbouiCOM.ComboBox;
            // With DescriptionOnly the user sees names, while the selected value stays the code.
            cmbItmGr.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            // "All" is added before the query results, so it is always the first entry and is
            // still present when the OITB table is empty.
            cmbItmGr.ValidValues.Add("All", "All");

            CylaLia.Core.DI.Database.QueryManager qmGetItmsGrpCod = new Core.DI.Database.QueryManager();
            qmGetItmsGrpCod.SimpleTableName = "OITB";
            qmGetItmsGrpCod.SetSimpleResultFields("ItmsGrpCod", "ItmsGrpNam");
            using (var rsItmsGrpCod = qmGetItmsGrpCod.ExecuteSimpleParameters(""))
            {
                // The loop reads the current row and then advances, so it covers RecordCount rows.
                for (int i = 0; i < rsItmsGrpCod.RecordCount; i++)
                {
                    dynamic validValue = rsItmsGrpCod.Fields.Item("ItmsGrpCod").Value;
                    dynamic validDescription = rsItmsGrpCod.Fields.Item("ItmsGrpNam").Value;
                    cmbItmGr.ValidValues.Add(validValue, validDescription);
                    rsItmsGrpCod.MoveNext();
                }
            }
            // Selecting by value needs "All" to be in the list, which the entry added before the
            // loop ensures.
            cmbItmGr.Select("All", SAPbouiCOM.BoSearchKey.psk_ByValue);

            SAPbouiCOM.ComboBox cmbRevSt;
            cmbRevSt = form.Items.Item("cmb_RevSt").Specific as SAPbouiCOM.ComboBox;
            cmbRevSt.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            cmbRevSt.ValidValues.Add("All", "All");
            // Revision status codes are stored, and the longer labels are only what the user sees.
            cmbRevSt.ValidValues.Add("ACT", "Active");
            cmbRevSt.ValidValues.Add("BPO", "Being Phased Out");
            cmbRevSt.ValidValues.Add("ENG", "Engineering");
            cmbRevSt.ValidValues.Add("OBS", "Obsolete");
            cmbRevSt.Select("All", SAPbouiCOM.BoSearchKey.psk_ByValue);

            SAPbouiCOM.ComboBox cmbIsDflt;
            cmbIsDflt = form.Items.Item("cmb_IsDflt").Specific as SAPbouiCOM.ComboBox;
            cmbIsDflt.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            cmbIsDflt.ValidValues.Add("All", "All");
            // Y and N are the values stored, with Yes and No shown to the user.
            cmbIsDflt.ValidValues.Add("Y", "Yes");
            cmbIsDflt.ValidValues.Add("N", "No");
            cmbIsDflt.Select("All", SAPbouiCOM.BoSearchKey.psk_ByValue);

            SAPbouiCOM.ComboBox cmbIsMrpD;
            cmbIsMrpD = form.Items.Item("cmb_IsMrpD").Specific as SAPbouiCOM.ComboBox;
            cmbIsMrpD.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            cmbIsMrpD.ValidValues.Add("All", "All");
            cmbIsMrpD.ValidValues.Add("Y", "Yes");
            cmbIsMrpD.ValidValues.Add("N", "No");
            cmbIsMrpD.Select("All", SAPbouiCOM.BoSearchKey.psk_ByValue);
        }

    }
}
