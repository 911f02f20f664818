/*
 * Registers the labour group form with its XML layout and a licence pair of Costing and Basic,
 * unlike the ProcessForce pair used by the other forms here. The class declares only a constructor
 * that hands the application to the base class. It also contains empty mapping classes for edit
 * texts, data sources, data tables and choose-from-lists.
 */
using CylaLia.ProcessForce.API.Client;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Forms.Services.ChooseFromList;
using SAPbouiCOM;
using CylaLia.Core.Services;
using CylaLia.Core.UI.Actions;
using CylaLia.Core.UI.Actions.CRM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    /// <summary>
    /// The form key here is CT_PC_OLGR rather than a DORBEFEN_ name, while the layout file and the
    /// string array entry keep the DORBEFEN_ prefix.
    /// </summary>
    [LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new string[] { "DORBEFEN_74" }, RequiredLicenceType.Costing, RequiredLicenceType.Basic)]
    class LabourGroupForm : AbstractFormInitializer
    {
        // No InitializeForm override is declared in this class, so calls to it reach the
        // implementation inherited from AbstractFormInitializer.
        public LabourGroupForm(Application application) : base(application)
        {
        }


        #region Controls Mapping Nested Class

        internal class Controls
        {
            #region EditTexts Nested Class
            internal class EditTexts
            {

                public EditTexts() { }
            }
            #endregion
        }
        #endregion

        #region DataSources Mapping Nested Class
        internal class DataSources
        {
            #region DbDataSources Nested Class
            internal class DbDataSources
            {
            }
            #endregion

            
            #region UserDataSources Nested Class
            internal class UserDataSources
            {
            }
            #endregion

            #region DataTables Nested Class
            internal class DataTables
            {
            }
            #endregion
        }
        #endregion

        #region ChooseFromLists

        internal class ChooseFromLists
        {
        }
        #endregion
    }
}
