/*
 * Declares the label form, whose InitializeForm freezes the form, reports any exception on the
 * status bar and always unfreezes it. The LoadForm attribute lists two licence types, Extended and
 * Base, rather than one.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    /// <summary>
    /// The two RequiredLicenceType arguments follow the identifier array.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new[] { "DORBEFEN_61" }, RequiredLicenceType.Extended, RequiredLicenceType.Base)]
    internal class LabelForm : AbstractFormInitializer
    {
        #region Constructors

        public LabelForm(Application application) : base(application)
        {
        }

        #endregion


        #region Initialization

        // Nothing runs between freezing and unfreezing, so the only possible exception here comes
        // from the Freeze(true) call itself.
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing suspends screen redraws while the form is being changed.
                form.Freeze(true);
            }
            catch (Exception exception)
            {
                // The message key is passed along with the exception text, so the status bar shows
                // the cause instead of rethrowing it.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exception.Message);
            }
            finally
            {
                // Runs on both the success and the error path, so the form is never left frozen.
                form.Freeze(false);
            }
        }

        #endregion


        #region Designer Classes

        internal class Controls
        {
            #region Constructors

            public Controls()
            {

            }
            #endregion
        }

        internal class DataSources
        {
            #region Constructors

            public DataSources()
            {

            }
            #endregion

            #region UserDataSources
            internal class UserDataSources
            {
                #region Constructors

                public UserDataSources()
                {

                }
                #endregion

            }
            #endregion
        }
        #endregion
    }


}
