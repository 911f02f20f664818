/*
 * Declares the labour group screen as a form initializer. Unlike the other screens here, its form
 * type "CT_PC_OLGR" lacks the DORBEFEN prefix, its licences are ProcessCosting and ProcessForce,
 * and it does not override InitializeForm.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Base.Forms;
using CylaLia.ProcessForce.UI.Forms.Base.RoutingSelectionLine;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    [LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new string[] { "DORBEFEN_74" }, RequiredLicenceType.ProcessCosting, RequiredLicenceType.ProcessForce)]
    internal class LabourGroupForm : AbstractFormInitializer
    {
        // No InitializeForm override follows, so the class uses the base class's version, which
        // therefore cannot be abstract.
        public LabourGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        internal class Controls
        {

            internal class EditTexts
            {

            }
        }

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

        internal class ChooseFromLists { }
    }
}
