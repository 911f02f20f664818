/*
 * Hooks the DORBEFEN_4 inspector form into the form initializer base class. This file imports
 * fewer namespaces than its siblings, so its error path names the status bar and exception tools
 * by their full names. The start-up sequence is the same: freeze, then always show and unfreeze. A
 * freeze failure is caught, reported and not rethrown.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// Opens for form type DORBEFEN_4 and needs the NCR licence, not Quality like the other forms
    /// here, plus the ProcessForce add-on licence.
    /// </summary>
    [LoadForm(
    xmlFilePath: @"UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml"
    , formTypes: new string[] { "DORBEFEN_4" }
    , requiredLicenceType: RequiredLicenceType.NCR
    , addOnLicenceType: RequiredLicenceType.ProcessForce
    )]
    internal class InspectorNcmrForm : AbstractFormInitializer
    {
        #region Fields

        #endregion Fields

        #region Constructors

        // Forwards the SAP Business One UI application object to the base class and stores nothing
        // here.
        public InspectorNcmrForm(Application application) : base(application)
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
                // The full namespace is written out because CylaLia.Core.UI.Tools is not among
                // this file's using directives.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                // Likewise fully qualified, because CylaLia.Core.Exceptions is not imported here.
                // The exception object is handed over along with its message.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block also runs after the catch, so the form is shown and unfrozen
                // in both outcomes. Visible is set first so the single redraw happens on unfreeze.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #endregion Overrides

        #region Nested Types

        // Carries no members beyond a parameterless constructor.
        internal class Controls
        {
            #region Constructors

            public Controls()
            {
            }

            #endregion Constructors
        }

        internal class DataSources
        {
            #region Constructors

            public DataSources()
            {
            }

            #endregion Constructors

            #region Nested Types

            /// <summary>
            /// Nested inside DataSources; it too has only a parameterless constructor.
            /// </summary>
            internal class UserDataSources
            {
                #region Constructors

                public UserDataSources()
                {
                }

                #endregion Constructors
            }

            #endregion Nested Types
        }

        internal class ChooseFromLists
        {
            #region Constructors

            public ChooseFromLists()
            {
            }

            #endregion Constructors
        }

        #endregion Nested Types
    }
}
