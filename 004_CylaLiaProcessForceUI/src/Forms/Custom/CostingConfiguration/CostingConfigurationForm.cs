/*
 * Opens the costing configuration form in OK mode and loads its settings record. InitializeForm
 * queries the form's @CT_PC_OCCF data source with the filter built by Conditions, which matches
 * the row whose Code is 00000001. The nested classes declare no members.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.GeneralDataParameters;
using CylaLia.ProcessForce.API.Documents.IssueForProduction;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.ProductProcesses;
using CylaLia.ProcessForce.API.Documents.Routes;
using CylaLia.ProcessForce.API.Documents.WorkOrder;
using CylaLia.ProcessForce.Gantt.Gantt;
using CylaLia.ProcessForce.UI.Events.Helpers.Routes;
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using T = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostingConfiguration
{
    [LoadForm("CT_PC_OCCF", "UI/Forms/Custom/CostingConfiguration/DORBEFEN_CostingConfigurationForm.xml", new[] { "DORBEFEN_71" }, RequiredLicenceType.Standard, RequiredLicenceType.ProcessForce)]
    class CostingConfigurationForm : AbstractFormInitializer
    {
        // The data source of the costing settings table (UDO CT_PC_OCCF), as its event handler reads it.
        private const string TableName = "@CT_PC_OCCF";

        public CostingConfigurationForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // OK mode is set before the query, so the form starts out showing stored data with
                // no pending changes.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                // Query replaces the data source's rows with the matching ones. If no row has that
                // Code, the data source ends up empty and the bound fields show no values.
                form.DataSources.DBDataSources.Item(TableName).Query(Conditions());
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        SAPbouiCOM.Conditions Conditions()
        {
            // The Conditions object is cast to IConditions so Add can be called, then cast back on
            // return because Query takes the Conditions type.
            var con = new SAPbouiCOM.Conditions() as SAPbouiCOM.IConditions;
            var condition = con.Add();
            // One opening and one closing bracket around this single condition give the filter
            // (Code = '00000001').
            condition.BracketOpenNum = 1;
            condition.Alias = "Code";
            condition.Operation = BoConditionOperation.co_EQUAL;
            condition.CondVal = "00000001";
            condition.BracketCloseNum = 1;
            return con as SAPbouiCOM.Conditions;
        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class DataTables
            {
            }

            internal class DbDataSources
            {
            }

            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
