/*
 * Registers the item property group screen through LoadForm and passes the SAP Business One
 * Application to AbstractFormInitializer. InitializeForm is empty. The nested Controls, Subgroups,
 * Columns and UserDataSources classes declare no members, so no ID or setup for this screen lives
 * in code.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    /// <summary>
    /// Binds form type "DORBEFEN_ItemPrpGrp" to its XML layout and the "DORBEFEN_30" menu entry; the
    /// screen opens only under the two listed licence types.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[]
    {
        "DORBEFEN_30"

    }, RequiredLicenceType.InProduction, RequiredLicenceType.Regular)]
    class ItemPropertyGroupForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemPropertyGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        // An empty override, so this class leaves the form object passed in unchanged.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        #region Nested type: Controls
        class Controls
        {
            #region Nested type: Subgroups
            /// <summary>
            /// Nested two levels deep inside Controls; like its parent, it holds no members.
            /// </summary>
            class Subgroups
            {
                #region Nested type: Columns
                class Columns
                {
                }

                #endregion
            }
            #endregion
        }
        #endregion

        #region Nested type: DataSources
        class DataSources
        {
            #region Nested type: UserDataSources
            class UserDataSources
            {
            }

            #endregion
        }
        #endregion
    }
}
