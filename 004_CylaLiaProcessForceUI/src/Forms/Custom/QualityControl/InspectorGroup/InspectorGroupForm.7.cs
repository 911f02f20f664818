/*
 * Registers the inspector group form through LoadForm. InitializeForm freezes the form inside a
 * guarded block and reports a failure through StatusBarTools and ExceptionHandler. The finally
 * block then shows the form and unfreezes it. Only an empty nested Controls class is declared.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using System;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    /// <summary>
    /// The attribute supplies the form identifier, the XML layout path, a single-entry string
    /// array, and the QualityControl and Standard licence types.
    /// </summary>
    [LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new string[] { "DORBEFEN_47" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class InspectorGroupForm : AbstractFormInitializer
    {
        public InspectorGroupForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Visibility is set before Freeze(false), so the form is redrawn once it becomes
                // visible.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
