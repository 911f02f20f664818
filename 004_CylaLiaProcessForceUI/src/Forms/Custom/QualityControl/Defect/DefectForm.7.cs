/*
 * Runs the start-up step for one SAP Business One form type. The base class receives the
 * application object, and InitializeForm freezes the form, reports any failure from that call,
 * then shows and unfreezes the form. The nested classes have only empty constructors.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// Binds form type "DORBEFEN_Defect" to its XML layout and menu "DORBEFEN_42"; the form opens only
    /// under one of the two listed licence types, so changing either list changes who can open it.
    /// </summary>
    [LoadForm("DORBEFEN_Defect", @"UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new[] { "DORBEFEN_42" }, RequiredLicenceType.StandardOrAdvanced, RequiredLicenceType.Advanced)]
    internal class DefectForm : AbstractFormInitializer
    {
        // Passes the application object to the base initializer; this class keeps no state of its
        // own.
        public DefectForm(SAPbouiCOM.Application application)
            : base(application)
        { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Only the Freeze call is inside the try, so the catch handles a failure from freezing
            // and nothing else.
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The failure is shown to the user in the status bar, with the exception message
                // as its argument, and is also registered with the central error handler.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block runs whether or not freezing failed, so the form is made
                // visible and unfrozen in both cases.
                form.Visible = true;
                form.Freeze(false);
            }

        }

        #region Nested Types

        // Has no members beyond an empty constructor, so InitializeForm reads nothing from it.
        internal class Controls
        {
            #region Public Constructors

            public Controls()
            {
            }

            #endregion Public Constructors
        }

        internal class DataSources
        {
            #region Public Constructors

            public DataSources()
            {
            }

            #endregion Public Constructors

            #region Nested Types

            internal class UserDataSources
            {
                #region Public Constructors

                public UserDataSources()
                {

                }

                #endregion Public Constructors
            }

            #endregion Nested Types
        }

        internal class ChooseFromLists
        {
            #region Public Constructors

            public ChooseFromLists()
            {
            }

            #endregion Public Constructors
        }

        #endregion Nested Types
    }
}
