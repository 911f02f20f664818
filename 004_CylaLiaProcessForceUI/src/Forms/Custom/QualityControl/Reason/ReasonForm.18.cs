/*
 * Sets up the Reason quality-control form, whose id, XML layout and licence requirements come from
 * the LoadForm attribute. InitializeForm only freezes the form and reports any exception, then
 * shows and unfreezes it in all cases.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Translation;
using CylaLia.ProcessForce.Database;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    [LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[] { "DORBEFEN_44" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class ReasonForm : AbstractFormInitializer
    {
        // Takes the SAP Business One UI application object and hands it to the base initializer
        // unchanged.
        public ReasonForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                // The exception is not rethrown, so the caller sees InitializeForm complete
                // normally after an error.
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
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

        internal class ChooseFromLists
        {
        }
    }
}
