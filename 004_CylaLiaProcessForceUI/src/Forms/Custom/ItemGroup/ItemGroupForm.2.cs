/*
 * Declares the initializer for one screen whose layout file, menu entry and licence levels come
 * only from the attribute on the class. The constructor hands the application to the base class,
 * and the initialization hook does nothing, so no setup is added here.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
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

    /// <summary>
    /// Form type "DORBEFEN_OIGroup" is loaded from its layout file for menu entry "DORBEFEN_37" at Gold
    /// or Silver licence level; the strings must match the layout and menu definitions.
    /// </summary>
    [LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new string[] { "DORBEFEN_37" }, RequiredLicenceType.PF_Gold, RequiredLicenceType.PF_Silver)]
    internal class ItemGroupForm : AbstractFormInitializer
    {
        // Passes the running UI API application to the base class; this class keeps no state of
        // its own.
        public ItemGroupForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        // Leaves the given form untouched, so it keeps whatever controls and bindings its layout
        // defines.
        public override void InitializeForm(Form form)
        {
        }

        // Holds no control identifiers; only an empty constructor.
        internal class Controls
        {
            public Controls()
            {
            }
        }
        // Groups three nested classes, none holding any identifier.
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

        // Empty like the others: no choose-from-list identifiers are defined.
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
