/*
 * Hooks the DORBEFEN_43 defect group form into the form initializer base class. Initialization
 * freezes the form and then, in a finally block, shows it and unfreezes it, so the form ends
 * visible and unfrozen even when freezing fails. Any such failure is sent to the status bar and
 * the exception handler.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Utils;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// Opens for form type DORBEFEN_43 only under both the Quality licence and the ProcessForce add-on
    /// licence.
    /// </summary>
    [LoadForm(
    xmlFilePath: @"UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml"
    , formTypes: new string[] { "DORBEFEN_43" }
    , requiredLicenceType: RequiredLicenceType.Quality
    , addOnLicenceType: RequiredLicenceType.ProcessForce
    )]
    internal class DefectGroupForm : AbstractFormInitializer
    {
        #region Constructors

        // Hands the application object to the base initializer and adds nothing else.
        public DefectGroupForm(Application application) : base(application)
        {
        }

        #endregion Constructors

        #region Overrides

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The exception is caught here and not rethrown, so a failed freeze never reaches
                // the caller.
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Making the form visible while it is still frozen means it is painted once, when
                // Freeze(false) runs next.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #endregion Overrides

        #region Nested Types

        // Has only a parameterless constructor and no members.
        internal class Controls
        {
            #region Constructors

            public Controls()
            {
            }

            #endregion Constructors
        }

        #endregion Nested Types
    }
}
