/*
 * Registers the label form and wraps its initialization in a freeze and unfreeze of the form.
 * Nothing runs between the two calls, so InitializeForm only switches the form's frozen state and
 * reports any exception on the status bar.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    /// <summary>
    /// Registers the label form with its layout file and the "DORBEFEN_61" entry; it requires both the
    /// label printing and the ProcessForce licence types.
    /// </summary>
    [LoadForm("DORBEFEN_Label", "UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new string[] { "DORBEFEN_61" }, RequiredLicenceType.LabelPrinting, RequiredLicenceType.ProcessForce)]
    class LabelForm : AbstractFormInitializer
    {
        // Only passes the application object to the base initializer.
        public LabelForm(SAPbouiCOM.Application application) : base(application) { }
		
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freeze(true) is the SAP Business One UI call that suspends redrawing of the form
                // until the matching Freeze(false).
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // Uses the shared ProcessForce form error key rather than a label-specific one,
                // with the exception text, and does not rethrow.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
            }
            finally
            {
                // Because it sits in finally, the unfreeze runs whether Freeze(true) succeeded or
                // threw.
                form.Freeze(false);
            }
        }

        #region Nested type: Controls

        // Controls
        internal class Controls
        {
            public Controls()
            {
            }
        }

        #endregion

        #region Nested type: DataSources

        // Data Sources
        internal class DataSources
        {
            public DataSources()
            {
            }

            #region Nested type: UserDataSources

            /// <summary>
            /// UserDataSources, its enclosing DataSources and Controls each declare only an empty
            /// constructor.
            /// </summary>
            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }

            #endregion
        }

        #endregion
    }
}
