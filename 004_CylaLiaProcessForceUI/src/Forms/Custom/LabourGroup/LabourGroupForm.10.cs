/*
 * Registers an initializer for form type CT_PC_OLGR, the only form type among these that does not
 * start with DORBEFEN, although its layout file and menu entry still do. It declares no
 * InitializeForm override, so the form gets whatever setup AbstractFormInitializer provides; the
 * class itself only passes the Application to its base.
 */
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Menus;
using CylaLia.ProcessForce.UI.Menus.Custom;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using RequiredLicenceType = CylaLia.Core.UI.Attributes.LicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    /// <summary>
    /// Unlike the item screens, this one lists the ProcessCore licence instead of Enterprise; form
    /// type "CT_PC_OLGR", menu entry "DORBEFEN_74".
    /// </summary>
    [LoadForm("CT_PC_OLGR", @"UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new [] { "DORBEFEN_74" }, RequiredLicenceType.ProcessCore, RequiredLicenceType.Service)]
    class LabourGroupForm : AbstractFormInitializer
    {
        // Holds no fields; the Application is handed to the base unchanged.
        public LabourGroupForm(Application application) : base(application)
        {}

        internal class Controls
        {
            public Controls()
            {
            }

            /// <summary>
            /// Groups edit text IDs under Controls; it declares none.
            /// </summary>
            internal class EditTexts
            {
                public EditTexts()
                {               
                }
            }
        }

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

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
