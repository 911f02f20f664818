/*
 * Initializer for the item group layout. InitializeForm does nothing, so the form appears as its
 * layout file and the base class define it. The nested Controls, DataSources and ChooseFromLists
 * classes declare no members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    /// <summary>
    /// Item group form under form type "DORBEFEN_37", gated on the Manufacturing and ProFormaB
    /// licences.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new string[] { "DORBEFEN_37" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.ProFormaB)]
    class ItemGroupForm : AbstractFormInitializer
    {
        

        public ItemGroupForm(Application application) : base(application)
        {
        }


        public override void InitializeForm(Form form)
        {
        }

        internal class Controls
        {

        }

        // The three inner classes follow the form's kinds of data sources: data tables, database
        // sources and user sources. None of them holds names yet.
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

    }
}
