/*
 * Sets up the form registered by the attribute below. The constructor only passes the application
 * to the base initializer. InitializeForm freezes the form inside a try block, and its finally
 * block shows and unfreezes it. A failure is both shown on the status bar and registered with the
 * exception handler.
 */
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Base;
using CylaLia.Core.UI.Forms.FilteredChooseFromList;
using CylaLia.Core.UI.Forms.FilteredChooseFromList.Filters;
using CylaLia.Core.UI.Forms.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.QualityControl.Ncmr;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// Registers form type "DORBEFEN_InsNcmr" with its XML layout and menu "DORBEFEN_4"; the licence
    /// arguments limit who may open it.
    /// </summary>
    [LoadForm("DORBEFEN_InsNcmr", "UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new string[] { "DORBEFEN_4" }, RequiredLicenceType.Both, RequiredLicenceType.Standard)]
    class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // While the form is frozen it is not redrawn during setup. This is the only step
                // inside the try block.
                form.Freeze(true);

                return;
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, showUserMessage: true, exc: exc);
            }
            finally
            {
                // Runs after the return above and also after the catch, so even a failed start
                // leaves the form visible and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }

        }

        // Controls, DataSources with its UserDataSources, and ChooseFromLists declare no members.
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
