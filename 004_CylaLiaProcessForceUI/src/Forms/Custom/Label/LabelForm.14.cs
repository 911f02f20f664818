/*
 * Attaches this form class to the Label XML layout via LoadForm and forwards the SAP Business One
 * application to the base initializer; initialization only freezes and then unfreezes the form,
 * reporting any exception on the status bar.
 */
using System;
using CylaLia.ProcessForce.ARLogic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Constants;
using CylaLia.Core.UI.Forms.Utils;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    [LoadForm("UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new String[] { "DORBEFEN_61" }, RequiredLicenceType.DORBEFEN_61_E, RequiredLicenceType.DORBEFEN_61_R)]
    class LabelForm : AbstractFormInitializer
    {
        public LabelForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Only the Freeze call sits in the try, so any caught exception comes from freezing
            // itself.
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
            }
            finally {
                // Runs on both the success and error paths, so a failed attempt does not leave the
                // form frozen.
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }
    }
}
