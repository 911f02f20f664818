/*
 * Declares a form initializer whose LoadForm attribute gives a form identifier, an XML layout
 * path, a one-element string array and Manufacturing and Any licence values. The constructor only
 * forwards the application object to the base class.
 */
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    [LoadForm("DORBEFEN_ItemTxtGrp", @"UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", new[] { "DORBEFEN_40" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Any)]
    class ItemTextGroupForm : AbstractFormInitializer
    {
        public ItemTextGroupForm(Application application) : base(application)
        {
        }
        
        // Controls, ChooseFromLists and DataSources, including its UserDataSources, DbDataSources
        // and DataTables classes, hold no members.
        internal class Controls
        {
        }

        internal class ChooseFromLists
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }

            internal class DbDataSources
            {
            }

            internal class DataTables
            {
            }
        }

        // This override is empty, so initialization does no work on the form.
        public override void InitializeForm(Form form)
        {
        }
    }
}
