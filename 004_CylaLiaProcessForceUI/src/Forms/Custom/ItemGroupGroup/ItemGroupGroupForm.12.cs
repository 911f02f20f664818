/*
 * Holds the setup for the item group group form, with the same layout as the item group
 * initializer. The constructor forwards the application to the base class, InitializeForm leaves
 * the form untouched, and the nested classes hold no names.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    /// <summary>
    /// The attribute passes this form's type string, XML path and one-element string array, plus
    /// the same two licence types as the item group form.
    /// </summary>
    [LoadForm("DORBEFEN_ItemGrpGrp", @"UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new string[] { "DORBEFEN_38" }, RequiredLicenceType.ManagementCard, RequiredLicenceType.ProcessForce)]
    class ItemGroupGroupForm : AbstractFormInitializer
    {
        public ItemGroupGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        internal class Controls
        {
        }

        // DataSources splits its names into three empty subgroups: data tables, database-bound
        // sources and user sources.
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
