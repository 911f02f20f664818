/*
 * Declares the form class that the LoadForm attribute links to a type id, a layout file and a menu
 * entry, so that the framework can load it under the listed licences. Construction and
 * initialization both go straight to AbstractFormInitializer, so this form runs only the base
 * class's setup.
 */
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    using SAPbouiCOM;
    using CylaLia.Core.UI.Attributes;
    using RequiredLicenceType = CylaLia.Core.License.RequiredLicenceType;

    /// <summary>
    /// The form type "DORBEFEN_ItemGrpGrp" opens from menu "DORBEFEN_38"; it needs both the ProcessForce
    /// and SDKCore licences.
    /// </summary>
    [LoadForm("DORBEFEN_ItemGrpGrp", "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new[] {"DORBEFEN_38"}, RequiredLicenceType.ProcessForce, RequiredLicenceType.SDKCore)]
    class ItemGroupGroupForm : Core.UI.Forms.AbstractFormInitializer
    {
        // The application object is only forwarded; this class declares no fields of its own.
        public ItemGroupGroupForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            // Nothing follows the base call, so initialization is entirely the base class's.
            base.InitializeForm(form);
        }
        #region Internal Structures
        internal class Controls
        {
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
