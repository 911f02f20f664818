/*
 * Registers a form class whose LoadForm attribute names a form type id, an XML definition path and
 * the TC and PF licence types. InitializeForm only freezes the form. Errors go to the status bar
 * and the exception handler, and the finally block always shows and unfreezes the form. The nested
 * Controls class has no members.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Settings;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Forms;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.ChooseFromLists;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Forms.Controls;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Exceptions;
using Microsoft.Win32;
using CylaLia.ProcessForce.API.UI.Tools.FormTools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocolGroup
{
	[LoadForm("DORBEFEN_TestPrclGrp", "UI/Forms/Custom/QualityControl/TestProtocolGroup/DORBEFEN_TestProtocolGroupForm.xml",
        new string[] { "DORBEFEN_52" }, RequiredLicenceType.TC, RequiredLicenceType.PF)]
    class TestProtocolGroupForm: AbstractFormInitializer
    {
        public TestProtocolGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        
        // Freezing is the only work here, so the try block guards just that call, and finally
        // undoes it.
        public override void InitializeForm(Form form)
        {
            try
            {
                var localForm = form;
                localForm.Freeze(true);
            }
            catch (Exception ex)
            {
                // Reports the failure to the user by message key, then logs it with the exception
                // object.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                ((Form)form).Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
