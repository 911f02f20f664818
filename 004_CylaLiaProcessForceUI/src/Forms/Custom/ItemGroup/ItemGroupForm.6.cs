/*
 * Registers the item group screen through the LoadForm attribute, which pairs a form type ID with
 * a layout XML path, an array of menu IDs and the licence types allowed. The constructor hands the
 * SAP Business One UI Application to AbstractFormInitializer. InitializeForm has an empty body, so
 * this class adds no per-form setup of its own.
 */
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    using CylaLia.ProcessForce.API.Native;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms.ChooseFromList;
    using CylaLia.Core.UI.Forms.Enums;

    /// <summary>
    /// Form type "DORBEFEN_OIGroup" is tied to menu "DORBEFEN_37"; changing either needs the matching
    /// change in the layout XML and the menu definition.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new string[]
    {
        "DORBEFEN_37"

    }, RequiredLicenceType.InProduction, RequiredLicenceType.Regular)]
    class ItemGroupForm : AbstractFormInitializer
    {
        // The Application goes straight to the base class, and this class keeps no state of its
        // own.
        public ItemGroupForm(Application application) : base(application)
        {
        }
        // The body is empty, so this class does not change the Form passed in.
        public override void InitializeForm(Form form)
        {
        }

        #region Nested type: Controls
        // The nested holder classes below declare no members, so no control, data source or
        // choose-from-list ID for this form is defined in code.
        class Controls
        {
        }
        #endregion

        #region Nested type: DataSources
        class DataSources
        {
            #region Nested type: DataTables
            class DataTables
            {
            }
            #endregion

            #region Nested type: DbDataSources
            class DbDataSources
            {
            }
            #endregion

            #region Nested type: UserDataSources

            class UserDataSources
            {
            }
            #endregion
        }
        #endregion

        #region Nested type: ChooseFromLists
        class ChooseFromLists
        {
        }
        #endregion
    }
}
