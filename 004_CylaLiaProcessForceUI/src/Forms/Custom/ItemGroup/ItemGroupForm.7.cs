/*
 * Registers the item group form through the LoadForm attribute and supplies an initializer whose
 * setup step does nothing. The attribute pairs the form key with an XML layout path, a one-element
 * string array, and the ProcessForce and Basic licence types. The nested Controls, DataSources and
 * ChooseFromLists classes are present but declare no members, so this form has no item, data
 * source or choose-from-list identifiers to look up.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Client;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Extensions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Actions;
using CylaLia.ProcessForce.UI.Services;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    [LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new string[] { "DORBEFEN_37" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Basic)]
    class ItemGroupForm : AbstractFormInitializer
    {
        public ItemGroupForm(Application application) : base(application)
        {
        }

        // Receives the form but runs no statements, so calling it leaves the form exactly as it
        // was loaded.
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
