/*
 * Sets up the Reason form inside a freeze. On any exception the user sees a localized status-bar
 * error with the exception text, and the error is registered with the shared handler instead of
 * propagating. The finally block guarantees the form ends up visible and unfrozen in both cases.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.XML;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Actions;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using HelpersSBO = CylaLia.Core.UI.Helpers.SBO;
using CylaLia.Core;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.QualityControl.Reason;
using CylaLia.Core.UI.Windows;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    /// <summary>
    /// Opens form type DORBEFEN_Reason from the named XML layout, tied to menu DORBEFEN_44; both the
    /// Progress and Manufacturing licences are required.
    /// </summary>
    [LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[] { "DORBEFEN_44" },RequiredLicenceType.Progress,RequiredLicenceType.Manufacturing)]
    class ReasonForm : AbstractFormInitializer
    {
        public ReasonForm(SAPbouiCOM.Application application) : base(application) { }

        // PostSharp's Log aspect adds diagnostic logging around this method without code in its
        // body.
        [Log]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                
            }
            catch (Exception ex)
            {
                // The message key is the same generic form-initialization error, with the
                // exception text passed as its argument.
                StatusBarTools.DisplayErrorMessage(Messages.GetMessageLocalized("DORBEFEN_ProcessForceForm_FormInitError", new List<string>() { ex.Message }));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Because this runs after both success and failure, a setup error never leaves the
                // form hidden or frozen.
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
