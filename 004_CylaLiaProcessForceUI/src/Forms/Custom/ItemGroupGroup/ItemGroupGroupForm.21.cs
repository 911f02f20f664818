/*
 * Declares the item group group form, which its LoadForm attribute registers with form type
 * DORBEFEN_ItemGrpGrp, its layout file, menu DORBEFEN_38 and the Professional licence. As with the
 * item group form, the constructor only passes the application to the base class. The nested
 * holder classes for controls, data sources and choose-from-lists are empty.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    /// <summary>
    /// Registered under menu DORBEFEN_38 with the Professional licence; the form type must match the
    /// layout file and stay unique.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm(formType: "DORBEFEN_ItemGrpGrp", xmlFile: "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", menuPositions: new[] { "DORBEFEN_38" }, license: RequiredLicenceType.Professional)]

    class ItemGroupGroupForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemGroupGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // This override leaves the passed form unchanged.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        #region Classes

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

        #endregion Classes
    }
}
