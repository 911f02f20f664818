/*
 * Declares the labour group form, which LoadForm links to its layout and menu under the
 * CostAccounting and SDKCore licences. The class does not override InitializeForm, so the
 * initialization inherited from AbstractFormInitializer runs as it is, and the constructor only
 * forwards the application object.
 */
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    using SAPbouiCOM;
    using CylaLia.Core.UI.Attributes;
    using RequiredLicenceType = CylaLia.Core.License.RequiredLicenceType;

    /// <summary>
    /// The type id uses the "CT_PC_" prefix and the form needs the CostAccounting licence rather
    /// than ProcessForce; it opens from menu "DORBEFEN_74".
    /// </summary>
    [LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new[] {"DORBEFEN_74"}, RequiredLicenceType.CostAccounting, RequiredLicenceType.SDKCore)]
    class LabourGroupForm : Core.UI.Forms.AbstractFormInitializer
    {
        // Passes the SAP Business One application object to the base class; this class keeps no
        // state of its own.
        public LabourGroupForm(Application application) : base(application) { }

        #region Internal Structures
        internal class Controls
        {
            #region Internal Structures
            internal class EditTexts
            {
            }
            #endregion
        }

        internal class DataSources
        {
            #region Internal Structures
            internal class DataTables
            {
            }

            internal class DbDataSources
            {

            }

            internal class UserDataSources
            {

            }
            #endregion
        }

        internal class ChooseFromLists
        {
        }

        #endregion
    }
}
