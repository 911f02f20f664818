/*
 * Prepares a form for display. The constructor hands the application to the base initializer, and
 * InitializeForm freezes the form. If that freeze fails, it reports the failure on the status bar
 * and to the exception handler. Either way it then makes the form visible and unfreezes it. The
 * nested classes hold no members and have only empty constructors.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Infrastructure.Logging;
using PostSharp.Patterns.Diagnostics;
using System;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// The attribute carries an XML layout path, a one-element identifier array and two licence
    /// types, FrameWork and PRO; this class never reads them itself.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new string[1]
    {
      "DORBEFEN_42"
    }, RequiredLicenceType.FrameWork, RequiredLicenceType.PRO)]
    internal class DefectForm : AbstractFormInitializer
    {
        public DefectForm(SAPbouiCOM.Application application)
          : base(application)
        {
        }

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
