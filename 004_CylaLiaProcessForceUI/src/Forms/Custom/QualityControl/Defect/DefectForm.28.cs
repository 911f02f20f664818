/*
 * Hooks the DORBEFEN_42 defect form into the add-on's form initializer base class and finishes its
 * start-up. InitializeForm freezes the form, then a finally block shows it and lifts the freeze.
 * The form therefore ends up visible and unfrozen whether or not the freeze succeeded. A failure
 * is reported twice, once on the status bar and once to the exception handler.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// Opens for form type DORBEFEN_42 only when both the Quality licence and the ProcessForce add-on
    /// licence are held; the layout comes from the XML file named here.
    /// </summary>
    [LoadForm(
    xmlFilePath: @"UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml"
    , formTypes: new string[] { "DORBEFEN_42" }
    , requiredLicenceType: RequiredLicenceType.Quality
    , addOnLicenceType: RequiredLicenceType.ProcessForce
    )]

    internal class DefectForm : AbstractFormInitializer
    {
        #region Fields

        #endregion Fields

        #region Constructors

        // Passes the SAP Business One UI application object straight to the base initializer; this
        // class keeps no state of its own.
        public DefectForm(Application application) : base(application)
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
                // The first argument is the same fixed identifier the other quality control forms
                // use for init errors, and the exception text goes with it so the user sees the
                // cause.
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                // After the status bar message, the error is also registered with the exception
                // handler, together with the exception object itself.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Visible is set before the freeze is lifted, so the form is drawn once when it
                // unfreezes. This runs even after a caught error, so a failed freeze still leaves
                // the form on screen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #endregion Overrides

        #region Nested Types

        // Declares no members, so creating it has no effect.
        internal class Controls
        {
            #region Constructors

            public Controls()
            {
            }

            #endregion Constructors
        }

        // Contains only the nested UserDataSources type and a parameterless constructor.
        internal class DataSources
        {
            #region Constructors

            public DataSources()
            {
            }

            #endregion Constructors

            #region Nested Types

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
