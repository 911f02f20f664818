/*
 * Registers the item group group screen by pairing its form type with a layout file, one menu ID
 * and two licence types in LoadForm. The constructor forwards the Application to
 * AbstractFormInitializer, and InitializeForm has an empty body. The nested Controls, DataSources
 * and ChooseFromLists classes hold no members.
 */
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    using CylaLia.Core.UI.Attributes;

    using CylaLia.Core.UI.Forms.ChooseFromList;
    using CylaLia.Core.UI.Forms.Enums;

    /// <summary>
    /// Form type "DORBEFEN_ItemGrpGrp" with menu "DORBEFEN_38"; opens only under InProduction or Regular
    /// licences, and the IDs must stay in step with the layout and menu definitions.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_ItemGrpGrp", "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new string[]
    {
        "DORBEFEN_38"

    }, RequiredLicenceType.InProduction, RequiredLicenceType.Regular)]
    class ItemGroupGroupForm : AbstractFormInitializer
    {
        // Passes the Application on unchanged, and no field here keeps a copy of it.
        public ItemGroupGroupForm(Application application) : base(application)
        {
        }
        // The override does nothing, so any setup this screen gets comes from the base class and
        // the layout rather than from this method.
        public override void InitializeForm(Form form)
        {
        }

        #region Nested type: Controls
        class Controls
        {
        }
        #endregion

        #region Nested type: DataSources
        // Groups three empty holders (DataTables, DbDataSources and UserDataSources), so no data
        // source ID is declared here.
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
