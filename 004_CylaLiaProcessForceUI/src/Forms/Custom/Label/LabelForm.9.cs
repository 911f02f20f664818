/*
 * Initializes the label form by freezing it and then unfreezing it. Any error raised by the freeze
 * is shown on the status bar under the general form-init message key. The finally block unfreezes
 * the form in every case.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    /// <summary>
    /// Opened under the "DORBEFEN_Label" form type from the listed XML file, tied to menu "DORBEFEN_61",
    /// and requires both the labels licence and the core licence.
    /// </summary>
    [LoadForm("DORBEFEN_Label", "UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new string[] { "DORBEFEN_61" }, RequiredLicenceType.ProcessForceLabels, RequiredLicenceType.ProcessForceCore)]
    internal class LabelForm : AbstractFormInitializer
    {
        // The application object is only forwarded to the base constructor.
        public LabelForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // No work is done between freezing and unfreezing. The net effect is only a brief
                // freeze.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // This line sits outside the try block. If unfreezing throws, the exception
                // reaches the caller without being reported on the status bar.
                form.Freeze(false);
            }
        }

        #region Inner classes

        #region Objects

        // The nested classes here have only empty constructors.
        internal class Controls
        {
            public Controls()
            { }
        }

        #endregion Objects

        #region DataSources

        internal class DataSources
        {
            public DataSources()
            { }

            internal class UserDataSources
            {
                public UserDataSources()
                { }
            }
        }

        #endregion DataSources

        #endregion Inner classes
    }
}
