/*
 * Prepares the Test Property Group form while it is frozen, then always shows and unfreezes it in
 * finally. Any exception during setup becomes a localized status-bar error plus an entry in the
 * shared error handler and is not rethrown.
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
using CylaLia.ProcessForce.API.QualityControl.TestProperty;
using CylaLia.Core.UI.Windows;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    /// <summary>
    /// Opens form type DORBEFEN_TestPrpGrp from the named XML layout, tied to menu DORBEFEN_50, and only
    /// when both the Progress and Manufacturing licences are held.
    /// </summary>
    [LoadForm("DORBEFEN_TestPrpGrp", "UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new string[] { "DORBEFEN_50" },RequiredLicenceType.Progress,RequiredLicenceType.Manufacturing)]
    class TestPropertyGroupForm : AbstractFormInitializer
    {
        // The constructor only forwards the SAP Business One application object to the base class.
        public TestPropertyGroupForm(SAPbouiCOM.Application application) : base(application) { }

        [Log]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Redrawing is suspended from here until the matching Freeze(false) in finally.
                form.Freeze(true);
                
            }
            catch (Exception ex)
            {
                // The exception text fills the single argument of the generic form-initialization
                // message.
                StatusBarTools.DisplayErrorMessage(Messages.GetMessageLocalized("DORBEFEN_ProcessForceForm_FormInitError", new List<string>() { ex.Message }));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Showing and unfreezing run on success and failure alike, so the user always gets
                // a usable form.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
