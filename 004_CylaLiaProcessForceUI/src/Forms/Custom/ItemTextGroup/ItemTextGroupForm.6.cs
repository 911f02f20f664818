/*
 * Declares the initializer for the item text group form, built the same way as the item text form.
 * The LoadForm attribute supplies the form id, layout path, menu and licences, and the constructor
 * passes the application straight to the base class. The nested holder classes are empty, and
 * InitializeForm adds no setup of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using RequiredLicenceType = CylaLia.Core.UI.RequiredLicenceType;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    /// <summary>
    /// Registers the item text group form with its XML layout, menu DORBEFEN_40, and the main and
    /// monitor licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ItemTxtGrp", "UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml"
        , new[] { "DORBEFEN_40" }
        , RequiredLicenceType.LicenseTypeMain
        , RequiredLicenceType.LicenseTypeMonitor
     )]
    internal class ItemTextGroupForm : AbstractFormInitializer
    {
        public ItemTextGroupForm(Application application) : base(application)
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

        // PostSharp's Log aspect still logs each call to this method even though its body is
        // empty.
        [Log(AttributeTargetElements = MulticastTargets.Method, AttributeInclude = true)]
        public override void InitializeForm(Form form)
        {
        }
    }
}
