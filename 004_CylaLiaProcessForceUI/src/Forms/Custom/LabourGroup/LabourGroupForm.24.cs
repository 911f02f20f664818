/*
 * Declares the labour group screen, form type DORBEFEN_74, which requires the labour and regular
 * licence types. It does not override InitializeForm, so this class itself creates and adds no
 * base form or sub-form. It defines only the constructor, which passes the application to the base
 * class, and a set of nested holder classes with empty constructors.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.MatrixManager;
    using CylaLia.Core.Support;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.UDO;
    using CylaLia.ProcessForce.UI.ChooseFromLists;
    using CylaLia.ProcessForce.UI.ChooseFromLists.LabourGroup;
    using CylaLia.ProcessForce.Data.Constants.Tables;
    using CylaLia.Core.DI;
    using CylaLia.Core.DI.Interfaces;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.LocalForms;
    using CylaLia.Core.Resource;

    /// <summary>
    /// The licence pair differs from the other group screens, naming the labour licence in place of
    /// the UDO licence.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new string[] { "DORBEFEN_74" }, Licence.RequiredLicenceType.LABOUR, Licence.RequiredLicenceType.REGULAR)]
    class LabourGroupForm : AbstractFormInitializer
    {
        public LabourGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        internal class Controls
        {
            public Controls()
            {
            }

            /// <summary>
            /// EditTexts sits inside Controls, a nesting level the other screens here do not have,
            /// and it also declares only a constructor.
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
