/*
 * Holds the setup for the item group form. The constructor passes the UI application to the base
 * class, and InitializeForm does nothing with the form it receives. The nested classes are empty
 * groupings for control, data-source and choose-from-list names.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    /// <summary>
    /// The attribute passes the form type string, the XML layout path, a one-element string array,
    /// and two required licence types: ManagementCard and ProcessForce.
    /// </summary>
    [LoadForm("DORBEFEN_OIGroup", @"UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new string[] { "DORBEFEN_37" }, RequiredLicenceType.ManagementCard, RequiredLicenceType.ProcessForce)]
    class ItemGroupForm : AbstractFormInitializer
    {
        public ItemGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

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
    }
}
