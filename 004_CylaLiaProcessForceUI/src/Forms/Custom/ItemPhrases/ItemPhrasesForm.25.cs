/*
 * Registers the item phrases screen: the LoadForm attribute ties an XML layout to form type
 * DORBEFEN_35, the constructor passes the application to the base initializer, and InitializeForm
 * adds no setup of its own. Nested classes keep item and choose-from-list identifiers together as
 * static strings.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using RequiredLicenceType = CylaLia.Core.UI.RequiredLicenceType;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database.UDT;
using CylaLia.ProcessForce.Initialization.UserDefinitions;
using CylaLia.ProcessForce.Initialization.UserFields;
using CylaLia.ProcessForce.Initialization.UDOs;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    /// <summary>
    /// Layout for form type DORBEFEN_35, loaded only under an Intermediate licence.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[] { "DORBEFEN_35" },
        RequiredLicenceType.Intermediate, RequiredLicenceType.None)]
    [LogMethod(MockParameters = new string[] { "form" }
    , AttributeExclusion = true)]
    [LogException(ReportException = true)]
    class ItemPhrasesForm : AbstractFormInitializer
    {


        public ItemPhrasesForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Excluded from the class-level logging by LogIgnore; the body is empty, so the form keeps
        // only what the layout and base class set up.
        [LogIgnore]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {

        }

        internal class Controls
        {
            /// <summary>
            /// Static fields, neither const nor readonly, so any code can reassign them at run time
            /// and callers read the current value instead of an inlined copy.
            /// </summary>
            public static string Rectangle = "ClassRect";
            public static string PhCodeETB = "CodBox";

        }
        // Empty holders grouped by data source kind: data tables, database-bound sources and user
        // data sources.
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
        // A struct used only as a holder for a static identifier; it carries no instance state.
        public struct ChooseFromLists
        {
            public static string GroupCFL = "CFL_1";
        }
    }
}
