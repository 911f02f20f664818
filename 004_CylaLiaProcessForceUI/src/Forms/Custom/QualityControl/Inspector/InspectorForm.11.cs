/*
 * Prepares the inspector form after its XML layout is loaded. InitializeForm suspends redrawing,
 * and whatever happens it then makes the form visible and resumes redrawing. A failure while
 * freezing is shown on the status bar and registered with the exception handler rather than thrown
 * to the caller.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    /// <summary>
    /// Opens form type DORBEFEN_Inspector from its XML layout under the DORBEFEN_46 key; both the
    /// ProcessForce and Base licence types are passed.
    /// </summary>
    [LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new[] { "DORBEFEN_46" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Base)]
    [Log("%Project", IncludeNamespace = false)]
    internal class InspectorForm : AbstractFormInitializer
    {
        public InspectorForm(Application application) : base(application)
        {
        }

        // Any setup added inside the try block runs while redraws are suspended. The finally block
        // is what makes sure the form ends up shown and unfrozen.
        [LogTime]
        public override void InitializeForm(SAPbouiCOM.Form form)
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
                // Runs even when Freeze(true) threw, so the form is still displayed and never left
                // frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #region Controls Enums

        // Holds no members, since InitializeForm refers to no controls by ID.
        internal class Controls
        {
        }

        #endregion Controls Enums

        internal class DataSources
        {
            #region Udo DataSources Enums

            internal class UserDataSources
            {
            }

            #endregion Udo DataSources Enums
        }

        #region ChooseFromList Enums

        internal class ChooseFromLists
        {
        }

        #endregion ChooseFromList Enums
    }
}
