/*
 * Lists item IDs for a document settings form with form type "228": text IDs for labels, edit
 * boxes and options in Controls, and numeric IDs in SAPControls. There is no logic.
 */
using CylaLia.ProcessForce.API.Documents.MachineTimeNotification;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI;
using SAPbobsCOM;
using CylaLia.ProcessForce.Tools.Enums;
using CylaLia.ProcessForce.API.DataClasses;
using CylaLia.ProcessForce.Database;

namespace CylaLia.ProcessForce.UI.Forms.SAP.Document_Settings
{
    class DocumentSettingsForm
    {
        public const string FormType = "228";
        #region Controls
        internal struct Controls
        {
            /// <summary>
            /// These lead time IDs repeat those in BusinessParntersForm.Controls; item IDs only
            /// need to be unique within one form.
            /// </summary>
            public const string InternalLeadTime_label = "iLeadTimL";
            public const string ReceiveLeadTime_label = "rLeadTimL";
            public const string InternalLeadTime_editBox = "iLeadTimE";
            public const string ReceiveLeadTime_editBox = "rLeadTimE";
            public const string ValidateRevisionsRDR1 = "ValRevRDR";
            public const string AddOnlyForProvedSO = "AprRDRMO";
            public const string CreateMOForPhantoMO = "MatPhMO";
        }

        internal struct SAPControls
        {
            public const string Document_label = "15";
            public const string Document_comboBox = "6";
            public const string AutomaticRounding_checkBox = "30";
            public const string WithoutUserConfirmationCheckBox = "234000059";
        }
        #endregion
    }
}
