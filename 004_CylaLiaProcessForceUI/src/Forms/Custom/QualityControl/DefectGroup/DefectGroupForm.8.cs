/*
 * Sets up the Defect Group form: its attribute ties the form id to an XML layout and licence
 * types, and InitializeForm freezes the form, reports any error, and always shows and unfreezes it
 * at the end.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;
using CylaLia.Core.ProcessForceObjects.Objects;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using BoFieldsType = SAPbobsCOM.BoFieldTypes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new[] { "DORBEFEN_43" }, RequiredLicenceType.PPLANNING, RequiredLicenceType.PCAPACITY)]
    internal class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // If freezing throws, the error is shown on the status bar and registered, and is
                // not rethrown.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs whether or not setup failed, so the form is shown and unfrozen after an
                // error too.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }
    }
}
