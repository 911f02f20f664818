/*
 * Declares the initializer for a layout-loaded screen and names one choose-from-list and two
 * controls as shared static strings, so other code can refer to them by name. The constructor
 * forwards the application to the base class, and the initialization override adds nothing. Each
 * string is set twice to the same value, once inline and once in a static constructor.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    using CylaLia.ProcessForce;
    using CylaLia.ProcessForce.UI.Forms.Base;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.UI;
    using CylaLia.ProcessForce.Models;
    using CylaLia.Core.DataBinding;
    using CylaLia.Core.ProcessForceForms;
    using CylaLia.Core.ProcessForceForms.Forms.Base;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Forms.MenuBase;
    using CylaLia.Core.Menu;
    using CylaLia.ProcessForce.Models.UDO.Components;
    using CylaLia.ProcessForce.Models.UDO;
    using CylaLia.ProcessForce.UI.Generic;
    using CylaLia.Core.ProcessForceForms.CFL;

    /// <summary>
    /// Ties form type "DORBEFEN_OIPhra" to its layout and menu entry "DORBEFEN_35"; Gold or Silver
    /// licence levels unlock it.
    /// </summary>
    [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[] { "DORBEFEN_35" }, RequiredLicenceType.PF_Gold, RequiredLicenceType.PF_Silver)]
    internal class ItemPhrasesForm : AbstractFormInitializer
    {
        // A struct used only as a holder of static names; no instance data is ever stored in it.
        public struct ChooseFromLists
        {
            /// <summary>
            /// Static, so one value is shared by every instance of this screen.
            /// </summary>
            public static string GroupCFL = "CFL_1";

            /// <summary>
            /// Field initializers run first, then this body sets the same "CFL_1" again, so the
            /// field reads "CFL_1" either way; having a static constructor also makes the
            /// assignment happen when the type is first used.
            /// </summary>
            static ChooseFromLists()
            {
                GroupCFL = "CFL_1";
            }
        }
        // Only forwards the UI API application to the base class.
        public ItemPhrasesForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        // Does nothing with the form, so the layout alone sets it up.
        public override void InitializeForm(Form form)
        {
        }

        internal class Controls
        {
            public Controls()
            {
            }

            /// <summary>
            /// Both names are plain static strings, not constants, so they are read at run time
            /// rather than copied into calling code.
            /// </summary>
            public static string Rectangle = "ClassRect";
            public static string PhCodeETB = "CodBox";

            /// <summary>
            /// Reassigns the values already set inline; the end result is the same strings.
            /// </summary>
            static Controls()
            {
                Rectangle = "ClassRect";
                PhCodeETB = "CodBox";
            }
        }

        // Its three nested classes hold no data source names.
        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class DataTables
            {
                public DataTables()
                {
                }
            }

            internal class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }
    }
}
