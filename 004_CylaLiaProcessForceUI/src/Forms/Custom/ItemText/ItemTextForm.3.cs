/*
 * Registers the item text form under its own form id and XML layout for the two ProcessForce
 * licence types. Opening it needs no extra setup, so InitializeForm is empty, and the nested
 * classes only give the usual Controls, DataSources and ChooseFromLists nesting with no members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Tools;

using PostSharp.Patterns.Diagnostics;

using RequiredLicenceType = CylaLia.Core.UI.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    [LoadForm("DORBEFEN_IText", "UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml", new string[] { "DORBEFEN_39" }, RequiredLicenceType.PROCESS_FORCE, RequiredLicenceType.PROCESS_FORCE_LIGHT)]
    internal class ItemTextForm : AbstractFormInitializer
    {
        // The blank line does not detach this attribute; it still applies to the constructor,
        // taking it out of PostSharp logging.
        [Log(AttributeExclude = true)]

        public ItemTextForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Empty: the form is used as loaded from its XML with no code setup.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        [Log(AttributeExclude = true)]
        internal class Controls
        {
        }

        // The data table, DB data source and user data source holders are all empty here.
        [Log(AttributeExclude = true)]
        internal class DataSources
        {
            [Log(AttributeExclude = true)]
            internal class DataTables
            {
            }

            [Log(AttributeExclude = true)]
            internal class DbDataSources
            {
            }

            [Log(AttributeExclude = true)]
            internal class UserDataSources
            {
            }
        }

        [Log(AttributeExclude = true)]
        internal class ChooseFromLists
        {
        }
    }
}
