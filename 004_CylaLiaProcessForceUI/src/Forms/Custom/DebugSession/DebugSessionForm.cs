/*
 * Fills the "DebugSession" form from the debug session that DiagnosticManager returns for an empty
 * key. The session's system information goes into the SysInfo user data source. Each recorded
 * action becomes one row of the Actions table, holding its time, its type and a running line
 * number.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.DebugSession
{
    [LoadForm("DebugSession", "UI/Forms/Custom/DebugSession/DebugSessionForm.xml", new[] { "CT_Debug" }, RequiredLicenceType.Base)]
    public class DebugSessionForm : AbstractFormInitializer
    {
        #region MyRegion
        public DebugSessionForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // The empty string is the key passed to GetDebugSession, and the result is used
            // without a null check.
            var ds = CylaLia.Core.Diagnostics.DiagnosticManager.GetDebugSession(string.Empty);
            form.DataSources.UserDataSources.Item("SysInfo").ValueEx = ds.GetSystemInformation();
            var dt = form.DataSources.DataTables.Item("Actions");
            var i = 0;
            foreach (var a in ds.Actions)
            {
                dt.Rows.Add();
                dt.SetValue("DateTime", i, a.When.ToString());
                dt.SetValue("Type", i, a.ActionType);
                dt.SetValue("LineNum", i, i);

                i++;
            }
        }
        #endregion MyRegion

        #region MyRegion
        internal class Controls
        {
            #region MyRegion
            public Controls() 
            {
            }

            #endregion MyRegion
        }
        #endregion MyRegion

        #region MyRegion
        public class UserDataSources
        {
            #region MyRegion
            public UserDataSources() 
            {
            }

            #endregion MyRegion
        }
        #endregion MyRegion
    }
}
