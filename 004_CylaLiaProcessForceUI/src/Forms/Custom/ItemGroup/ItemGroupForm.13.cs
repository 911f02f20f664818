/*
 * Sets up the item group form of the ProcessForce add-on in SAP Business One. The LoadForm
 * attribute names the form type, the XML layout, the menu id and the two licences. The class
 * builds on AbstractFormInitializer, passes the application object in and leaves form setup to the
 * base class.
 */
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    using SAPbouiCOM;
    using CylaLia.Core.UI.Attributes;
    using RequiredLicenceType = CylaLia.Core.License.RequiredLicenceType;

    /// <summary>
    /// The form type "DORBEFEN_OIGroup" opens from menu "DORBEFEN_37"; it needs both the ProcessForce and
    /// SDKCore licences.
    /// </summary>
    [LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new[] {"DORBEFEN_37"}, RequiredLicenceType.ProcessForce, RequiredLicenceType.SDKCore)]
    partial class ItemGroupForm : Core.UI.Forms.AbstractFormInitializer
    {
        // Hands the SAP Business One UI application object to the base initializer unchanged.
        public ItemGroupForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            // The override adds nothing, so the form gets exactly the base initialization.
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
