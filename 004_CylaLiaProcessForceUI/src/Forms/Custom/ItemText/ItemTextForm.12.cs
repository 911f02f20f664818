/*
 * Declares a form initializer whose LoadForm attribute gives a form identifier, an XML layout
 * path, a one-element string array and two licence-type values. The constructor only passes the
 * application object to the base class.
 */
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    [LoadForm("DORBEFEN_IText", @"UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml", new[] { "DORBEFEN_39" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Any)]
    class ItemTextForm : AbstractFormInitializer
    {
        public ItemTextForm(Application application) : base(application)
        {
        }

        // Controls, ChooseFromLists and DataSources with its three inner classes declare no
        // members.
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

        // This override is empty, so no controls or data sources are touched when the form is
        // initialized.
        public override void InitializeForm(Form form)
        {
        }
    }
}
