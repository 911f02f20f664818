/*
 * Hooks the DORBEFEN_5 reason form into the form initializer base class. When initialized, it
 * freezes the form and then, in a finally block, makes it visible and lifts the freeze. The form
 * is thus never left hidden or frozen by this method, even when the first step throws. A thrown
 * error is shown on the status bar and registered with the exception handler, and it does not
 * propagate.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Utils;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    /// <summary>
    /// Opens for form type DORBEFEN_5 and needs the Quality licence, not NCR as for the inspector
    /// form, plus the ProcessForce add-on licence.
    /// </summary>
    [LoadForm(
    xmlFilePath: @"UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml"
    , formTypes: new string[] { "DORBEFEN_5" }
    , requiredLicenceType: RequiredLicenceType.Quality
    , addOnLicenceType: RequiredLicenceType.ProcessForce
    )]
    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        #region Fields

        #endregion Fields

        #region Constructors

        // Only passes the application object on to the base initializer.
        public ReasonNcmrForm(Application application) : base(application)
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
                // The same error identifier as the sibling forms is used, with the exception
                // message appended for the user.
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Ordering matters: the form becomes visible while still frozen, and the following
                // unfreeze then repaints it once with its final state.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #endregion Overrides

        #region Nested Types

        // Has no members apart from its parameterless constructor.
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

        // Likewise holds nothing but a parameterless constructor.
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
