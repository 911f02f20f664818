/*
 * Declares the initializer for a layout-loaded screen whose form type, layout file, menu entry and
 * licence levels all come from the attribute. Unlike the item screens, it has no InitializeForm
 * override, so whatever the base class does at initialization applies unchanged. Its nested
 * classes only give names for control, data source and choose-from-list groups and contain no
 * identifiers.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    using CylaLia.ProcessForce;
    using CylaLia.ProcessForce.UI.Forms.Base;
    using SAPbouiCOM;
    using CylaLia.Core.ProcessForceForms.Forms.Base;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Forms.MenuBase;
    using CylaLia.Core.Menu;

    /// <summary>
    /// This screen is unlocked by PC_2000 or PF_Silver, not by PF_Gold like the other screens. Form
    /// type "CT_PC_OLGR" opens from menu entry "DORBEFEN_74".
    /// </summary>
    [LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new string[] { "DORBEFEN_74" }, RequiredLicenceType.PC_2000, RequiredLicenceType.PF_Silver)]
    internal class LabourGroupForm : AbstractFormInitializer
    {
        // Only hands the UI API application to the base class.
        public LabourGroupForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        // Holds no control identifiers itself.
        internal class Controls
        {
            public Controls()
            {
            }

            /// <summary>
            /// Empty: names no edit text controls.
            /// </summary>
            internal class EditTexts
            {
                public EditTexts()
                {
                }
            }
        }

        // Groups three nested classes, none with any data source name.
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

        // Defines no choose-from-list identifiers.
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
