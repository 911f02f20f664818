/*
 * Registers a form class whose LoadForm attribute ties a form type id to an XML definition path, a
 * one-entry string array, and the TC and PF licence types. The only setup work is freezing the
 * form. Any exception during that step is reported and logged, and the finally block then shows
 * and unfreezes the form in every case. The nested classes are empty containers.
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
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProperty
{
	[LoadForm("DORBEFEN_TestPrp", "UI/Forms/Custom/QualityControl/TestProperty/DORBEFEN_TestPropertyForm.xml", new string[] { "DORBEFEN_49" }, RequiredLicenceType.TC, RequiredLicenceType.PF)]
    class TestPropertyForm : AbstractFormInitializer
    {
        public TestPropertyForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        
        // Freeze(true) is the only step inside try, and its matching Freeze(false) sits in
        // finally, so the form ends up unfrozen whether freezing succeeds or throws.
        public override void InitializeForm(Form form)
        {
            try
            {
                var localForm = form;
                localForm.Freeze(true);
            }
            catch (Exception ex)
            {
                // The error goes first to the status bar under a message key, then to the
                // exception handler with the full exception.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                ((Form)form).Visible = true;
                // Visible is set before the unfreeze, so the form is shown once, already drawn.
                form.Freeze(false);
            }
        }

        // Controls, DataSources and ChooseFromLists hold no members.
        internal class Controls
        {
            internal class Words
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Words
                {
                }
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
