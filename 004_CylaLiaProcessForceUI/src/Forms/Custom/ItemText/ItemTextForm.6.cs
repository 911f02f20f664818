/*
 * Declares the initializer for the item text form. The LoadForm attribute carries the form id,
 * layout file, menu and licence types, and the constructor only hands the application to the base
 * class. InitializeForm does nothing, so the form gets no setup here beyond its XML layout and the
 * base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using RequiredLicenceType = CylaLia.Core.UI.RequiredLicenceType;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    /// <summary>
    /// Registers the item text form with its XML layout, menu DORBEFEN_39, and the main and monitor
    /// licence types.
    /// </summary>
    [LoadForm("DORBEFEN_IText", "UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml"
        , new[] { "DORBEFEN_39" }
        , RequiredLicenceType.LicenseTypeMain
        , RequiredLicenceType.LicenseTypeMonitor
     )]
    internal class ItemTextForm : AbstractFormInitializer
    {
        public ItemTextForm(Application application) : base(application)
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

        internal class Controls
        {
        }

        internal class ChooseFromLists
        {
        }

        // PostSharp's Log aspect wraps this method, so calls to it are logged even though it does
        // nothing.
        [Log(AttributeTargetElements = MulticastTargets.Method, AttributeInclude = true)]
        public override void InitializeForm(Form form)
        {
        }
    }
}
