/*
 * Defines a form initializer that freezes the SAPbouiCOM form passed to InitializeForm, then makes
 * it visible and unfrozen in a finally block. An exception thrown while freezing goes to the
 * status bar and to the exception handler, and the form is still shown. The nested Controls,
 * DataSources, UserDataSources and ChooseFromLists classes have only empty constructors.
 */
using System;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms.FormEvents;
using CylaLia.Core.UI.Menus;
using CylaLia.ProcessForce.Menu;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    /// <summary>
    /// The attribute gives the XML form definition, one identifier and the Professional and
    /// Enterprise licence types for this initializer.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[] { "DORBEFEN_44" }, RequiredLicenceType.Professional, RequiredLicenceType.Enterprise)]
    class ReasonForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        // Passes the application straight to the base initializer and adds nothing.
        public ReasonForm(Application application) : base(application)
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
                // A freeze failure is shown to the user under the shared init-error key, then
                // registered with the handler.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block always shows the form and matches the Freeze(true) above with
                // Freeze(false).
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
