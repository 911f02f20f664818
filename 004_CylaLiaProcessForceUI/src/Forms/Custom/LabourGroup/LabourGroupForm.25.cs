/*
 * Registers the labour group screen for form type DORBEFEN_74. Unlike the item screens it
 * overrides no setup method, so the XML layout and the base initializer alone define the form. Its
 * nested classes hold no identifiers yet.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.UDT;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Initialization.UDOs;
using CylaLia.ProcessForce.Initialization.UserDefinitions;
using CylaLia.ProcessForce.Initialization.UserFields;
using RequiredLicenceType = CylaLia.Core.UI.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    /// <summary>
    /// Form type DORBEFEN_74 needs only an Economic licence, a lower tier than the item screens, and
    /// has no logging attributes.
    /// </summary>
    [LoadForm("UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new string[] { "DORBEFEN_74" },
        RequiredLicenceType.Economic, RequiredLicenceType.None)]
    class LabourGroupForm : AbstractFormInitializer
    {
        // Only passes the application to the base class; no state is set here.
        public LabourGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        internal class Controls
        {
            internal class EditTexts
            {
            }

        }

        // Empty holders for data table, database and user data source identifiers, with the same
        // nesting as the item phrases screen.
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

        internal class ChooseFromLists
        {
        }
    }
}
