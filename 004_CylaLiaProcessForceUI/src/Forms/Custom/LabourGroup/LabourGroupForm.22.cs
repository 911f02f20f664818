using System;
using System.Transactions;
using SAPbouiCOM;
using CylaLia.Core;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    /// <summary>
    /// The form type is prefixed CT_PC, not DORBEFEN like its siblings, and the screen is gated on the
    /// Production key rather than ItemDetails; both stay as they are unless every lookup by this
    /// type changes too.
    /// </summary>
    [LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new String[] { "DORBEFEN_74" }, BaseCommon.Keys.Production, BaseCommon.Keys.ProcessForce)]
    class LabourGroupForm : AbstractFormInitializer
    {
        public LabourGroupForm(SAPbouiCOM.Application application)
            : base(application)
        {}

        internal class Controls
        {
            internal class EditTexts
            {
                
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {}
            internal class DataTables
            {}
            internal class DbDataSources
            {}
        }
        internal class ChooseFromLists
        {
            
        }

    }
}
