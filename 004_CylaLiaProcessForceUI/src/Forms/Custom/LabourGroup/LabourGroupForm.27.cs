/*
 * Registers the labour group layout under form type "DORBEFEN_74", gated on the Activities and
 * ProFormaB licence types. The class declares no InitializeForm of its own, and its nested
 * Controls, DataSources and ChooseFromLists classes are all empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    [LoadForm(@"UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new string[] { "DORBEFEN_74" }, RequiredLicenceType.Activities, RequiredLicenceType.ProFormaB)]
    class LabourGroupForm : AbstractFormInitializer
    {
        public LabourGroupForm(Application application) : base(application)
        {
        }

        internal class Controls
        {
            internal class EditTexts
            {
            }
        }

        // The empty DataTables, DbDataSources and UserDataSources classes keep the same data
        // source layout as the other form classes.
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
