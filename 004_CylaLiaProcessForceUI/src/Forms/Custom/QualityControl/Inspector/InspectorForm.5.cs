/*
 * Sets up the inspector screen. The constructor hands the application to the base initializer, and
 * InitializeForm freezes the form, reports any failure to do so, then shows and unfreezes it. The
 * nested classes hold no members beyond empty constructors.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    /// <summary>
    /// Registers the inspector screen from its XML layout with menu DORBEFEN_46 and the two licence
    /// types shown.
    /// </summary>
    [LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[] { "DORBEFEN_46" }, RequiredLicenceType.AbstractResponseResource, RequiredLicenceType.AbstractResourceYield)]
    internal class InspectorForm : AbstractFormInitializer
    {
        // Passes the application object straight to the base initializer; this class keeps no
        // state of its own.
        public InspectorForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Only the freeze call sits in the try block, so the catch deals with a failure to
            // freeze and nothing else.
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // Shows the error on the status bar under the given message key with the exception
                // text, then records it with the exception attached.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether or not freezing threw, so the form is still shown and unfrozen
                // after a failed freeze; an exception from these two calls is not caught here.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Controls, DataSources, UserDataSources and ChooseFromLists only have parameterless
        // constructors that do nothing.
        internal class Controls
        {
            public Controls()
            {
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
