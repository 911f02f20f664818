/*
 * Registers the test property group form from its XML layout and requires the QualityControl and
 * Base licences. InitializeForm follows the same freeze, report, show and unfreeze sequence as the
 * other quality control forms in this set.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database.SystemTables;
using CylaLia.ProcessForce.Database.SystemTables.UDOBases;
using CylaLia.ProcessForce.Database.UDOModels;
using CylaLia.ProcessForce.Database.UDOModels.QualityControl;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using LogMe = CylaLia.Core.LoggerNsp.Logger;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    [LoadForm("DORBEFEN_TestPrpGrp", "UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new[] { "DORBEFEN_50" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Base)]
    internal class TestPropertyGroupForm : AbstractFormInitializer
    {
        public TestPropertyGroupForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // If this call throws, the catch reports the error instead of rethrowing it. The
                // finally block still shows and unfreezes the form.
                form.Freeze(true);
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exception.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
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
    }
}
