/*
 * Opens the costing configuration form in OK mode. It fills the DB data source named by TableName
 * with the records whose Code equals one fixed value.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms.FormRemarks;
using CylaLia.Core.Database.Extensions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostingConfiguration
{
    [LoadForm("UI/Forms/Custom/CostingConfiguration/DORBEFEN_CostingConfigurationForm.xml", new string[] { "DORBEFEN_71" }, RequiredLicenceType.CE, RequiredLicenceType.Partner)]
    class CostingConfigurationForm : AbstractFormInitializer
    {
        #region Constatns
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

        #endregion

        #region Consturctor
        public CostingConfigurationForm(Application application) : base(application)
        {

        }

        #endregion

        #region Override methods
        public override void InitializeForm(Form form)
        {
            // The mode is set before the query fills the data source.
            form.Mode = BoFormMode.fm_OK_MODE;
            // TableName is not declared in this class. The query replaces whatever data the data
            // source held before.
            form.DataSources.DBDataSources.Item(TableName).Query(Conditions());



        }

        // Builds a single condition, Code equal to a fixed string, inside one pair of brackets, so
        // only the record with that exact code is loaded.
        private Conditions Conditions()
        {
            var conditions = new Conditions();
            Condition condition = conditions.Add();
            condition.BracketOpenNum = 1;
            condition.Alias = "Code";
            condition.Operation = BoConditionOperation.co_EQUAL;
            condition.CondVal = "00000001";
            condition.BracketCloseNum = 1;
            return conditions;
        }
        #endregion
    }
}
