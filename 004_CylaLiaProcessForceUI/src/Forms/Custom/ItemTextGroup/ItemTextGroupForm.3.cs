/*
 * Registers the item text group form with its form id and XML layout, allowed under the
 * ProcessForce and ProcessForce light licence types. InitializeForm does nothing, so the form
 * appears exactly as its XML defines it, and the nested classes, each excluded from PostSharp
 * logging, declare no members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Tools;

using PostSharp.Patterns.Diagnostics;

using RequiredLicenceType = CylaLia.Core.UI.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    [LoadForm("DORBEFEN_ItemTxtGrp", "UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", new string[] { "DORBEFEN_40" }, RequiredLicenceType.PROCESS_FORCE, RequiredLicenceType.PROCESS_FORCE_LIGHT)]
    internal class ItemTextGroupForm : AbstractFormInitializer
    {
        // Passes the application straight to the base initializer; no state is kept in this class.
        [Log(AttributeExclude = true)]
        public ItemTextGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        // No setup is done; an override is still given to satisfy the base class.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        [Log(AttributeExclude = true)]
        internal class Controls
        {
        }

        // Three empty holder classes for data tables, DB data sources and user data sources,
        // matching the layout of the other form classes.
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
