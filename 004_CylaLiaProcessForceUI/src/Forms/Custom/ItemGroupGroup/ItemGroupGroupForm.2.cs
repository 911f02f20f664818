/*
 * Declares the initializer for a layout-loaded screen tied by its attribute to a form type, a
 * layout file, a menu entry and two licence levels. Construction only forwards the application to
 * the base class, and the initialization override is empty. None of the nested classes hold names
 * for controls, data sources or choose-from-lists.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    using CylaLia.ProcessForce;
    using CylaLia.ProcessForce.UI.Forms.Base;
    using SAPbouiCOM;

    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.UI;
    using CylaLia.ProcessForce.Models;
    using CylaLia.Core.DataBinding;
    using CylaLia.Core.ProcessForceForms.Forms.Base;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.ProcessForceForms;
    using CylaLia.Core.UI.Forms.MenuBase;
    using CylaLia.Core.Menu;
    using CylaLia.ProcessForce.Models.UDO.Components;
    using CylaLia.ProcessForce.Models.UDO;

    /// <summary>
    /// Form type "DORBEFEN_ItemGrpGrp" maps to menu entry "DORBEFEN_38" and opens only at Gold or Silver
    /// licence level; a mismatch with the layout or menu definitions leaves the screen unreachable.
    /// </summary>
    [LoadForm("DORBEFEN_ItemGrpGrp", "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new string[] { "DORBEFEN_38" }, RequiredLicenceType.PF_Gold, RequiredLicenceType.PF_Silver)]
    internal class ItemGroupGroupForm : AbstractFormInitializer
    {
        // Forwards the UI API application to the base class and stores nothing locally.
        public ItemGroupGroupForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        // Empty override: the form keeps the state its layout gives it.
        public override void InitializeForm(Form form)
        {
        }

        // Defines no control identifiers.
        internal class Controls
        {
            public Controls()
            {
            }
        }
        internal class DataSources
        {
            public DataSources()
            {
            }

            /// <summary>
            /// Defines no data table names.
            /// </summary>
            internal class DataTables
            {
                public DataTables()
                {
                }
            }

            /// <summary>
            /// Defines no database data source names.
            /// </summary>
            internal class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            /// <summary>
            /// Defines no user data source names.
            /// </summary>
            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
