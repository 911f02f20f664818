/*
 * Registers the item group group form through the LoadForm attribute, pointing at its XML layout
 * with the DORBEFEN_38 entry and requiring the ProcessForce and Basic licences. The constructor
 * only forwards the application to the base class, and InitializeForm has an empty body. The
 * nested mapping classes for controls, data tables, DB and user data sources, and
 * choose-from-lists declare no members.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Client;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Extensions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Actions;
using CylaLia.ProcessForce.UI.Services;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    [LoadForm("DORBEFEN_ItemGrpGrp", "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new string[] { "DORBEFEN_38" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Basic)]
    class ItemGroupGroupForm : AbstractFormInitializer
    {
        public ItemGroupGroupForm(Application application) : base(application)
        {
        }

        // Takes the form and does nothing with it, so no per-form setup happens in this method.
        public override void InitializeForm(Form form)
        {
        }

        #region Controls Mapping Nested Class

        internal class Controls
        {
        }
        #endregion

        #region DataSources Mapping Nested Class
        internal class DataSources
        {
            #region DataTables
            internal class DataTables
            {
            }
            #endregion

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
        }
        #endregion

        #region ChooseFromLists

        internal class ChooseFromLists
        {
        }
        #endregion


    }
}
