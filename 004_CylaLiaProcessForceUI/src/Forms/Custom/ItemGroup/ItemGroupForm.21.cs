/*
 * Declares the item group form class, which the LoadForm attribute ties to form type
 * DORBEFEN_OIGroup, its layout file and menu DORBEFEN_37. The class itself keeps no state and does
 * nothing in InitializeForm. Its nested holder classes are all empty.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    /// <summary>
    /// Registered under menu DORBEFEN_37 with the Professional licence; the form type must match the
    /// layout file.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm(formType: "DORBEFEN_OIGroup", xmlFile: "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", menuPositions: new[] { "DORBEFEN_37" }, license: RequiredLicenceType.Professional)]
    class ItemGroupForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        // Hands the SAPbouiCOM application straight to the base constructor; this class stores
        // nothing of its own.
        public ItemGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Receives the form to set up; this override does nothing with it, so the form stays
        // unchanged here.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {

        }

        #region Classes

        // The nested classes group names by kind (controls, data sources, choose-from-lists); none
        // holds a member yet.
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
