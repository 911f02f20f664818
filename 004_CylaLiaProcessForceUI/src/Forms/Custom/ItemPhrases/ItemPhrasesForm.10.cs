/*
 * Registers an initializer through LoadForm and, unlike the other forms here, exposes item and
 * choose-from-list IDs as static strings so other code can refer to form elements by name. The
 * constructor only forwards the Application, and InitializeForm does no work.
 */
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Menus;
using CylaLia.ProcessForce.UI.Menus.Custom;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using SAPbobsCOM;
using RequiredLicenceType = CylaLia.Core.UI.Attributes.LicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    /// <summary>
    /// Ties form type "DORBEFEN_OIPhra" to its layout file and menu entry "DORBEFEN_35", with the
    /// licences it requires.
    /// </summary>
    [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new [] { "DORBEFEN_35" }, RequiredLicenceType.Enterprise, RequiredLicenceType.Service)]
    partial class ItemPhrasesForm : AbstractFormInitializer
    {
        public ItemPhrasesForm(Application application) : base(application)
        {}

        public override void InitializeForm(Form form)
        {
        }

        internal class Controls
        {
            public Controls()
            {
            }

            /// <summary>
            /// These fields are public static but not readonly, so any code may reassign them and
            /// every later reader sees the new value.
            /// </summary>
            public static string Rectangle = "ClassRect";
            public static string PhCodeETB = "CodBox";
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

        // Declared as a struct rather than a class; it carries only a static field, so no instance
        // is needed to read GroupCFL.
        public struct ChooseFromLists
        {
            public static string GroupCFL = "CFL_1";
        }
    }
}
