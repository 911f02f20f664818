using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    using SAPbouiCOM;
    using CylaLia.Core.UI.Attributes;
    using RequiredLicenceType = CylaLia.Core.License.RequiredLicenceType;

    /// <summary>
    /// Registers this form under its type id with the XML layout to load and the menu entry
    /// "DORBEFEN_30"; it needs both the ProcessForce and SDKCore licences.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new[] {"DORBEFEN_30"}, RequiredLicenceType.ProcessForce, RequiredLicenceType.SDKCore)]
    class ItemPropertyGroupForm : Core.UI.Forms.AbstractFormInitializer
    {
        public ItemPropertyGroupForm(Application application) : base(application) { }
        // Adds nothing of its own, so the form's setup is entirely what the base initializer does
        // with the XML layout.
        public override void InitializeForm(Form form)
        {
            base.InitializeForm(form);
        }
        #region Internal Structures
        // Holds no control ids yet, only the nested structure for subgroup columns.
        internal class Controls
        {
            #region Internal Structures
            internal class Subgroups
            {
                #region Internal Structures
                internal class Columns
                {
                }
                #endregion
            }

            #endregion

         }
        internal class DataSources
        {
            #region Internal Structures
            internal class UserDataSources
            {

            }
            #endregion

        }
        #endregion
    }
}
