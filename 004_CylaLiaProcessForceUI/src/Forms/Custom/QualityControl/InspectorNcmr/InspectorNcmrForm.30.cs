/*
 * Readies a form for display by freezing it, then showing and unfreezing it in a finally block. A
 * failed freeze is reported on the status bar under a resource key and registered with the
 * exception handler. The nested Controls, DataSources, UserDataSources and ChooseFromLists classes
 * declare nothing but empty constructors.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Infrastructure.Logging;
using PostSharp.Patterns.Diagnostics;
using System;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// Lists QualityControl together with PRO as licence types, alongside the XML layout path and a
    /// single identifier; the class body reads none of them.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new string[1]
    {
      "DORBEFEN_4"
    }, RequiredLicenceType.QualityControl, RequiredLicenceType.PRO)]
    internal class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(SAPbouiCOM.Application application)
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
