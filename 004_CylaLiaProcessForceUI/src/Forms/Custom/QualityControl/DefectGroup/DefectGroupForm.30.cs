/*
 * Sets up the defect group form once the framework has loaded it from the XML in the attribute.
 * InitializeForm freezes redrawing, logs and reports any exception, and in every case makes the
 * form visible and unfreezes it.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Reflection;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// Loaded as type "DORBEFEN_43"; opening needs the Production and Quality licences.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new string[] { "DORBEFEN_43" }, RequiredLicenceType.Production, RequiredLicenceType.Quality)]
    internal class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form from repainting while it is set up, and the finally
                // block always releases the freeze.
                form.Freeze(true);

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                // The status bar message informs the user first, and then the full exception is
                // passed to the shared error handler.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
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
