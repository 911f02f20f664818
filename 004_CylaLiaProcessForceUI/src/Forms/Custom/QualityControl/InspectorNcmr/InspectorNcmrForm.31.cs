/*
 * Opens the inspector NCMR form, which the framework loads from the XML in the attribute.
 * InitializeForm uses the same sequence as the defect forms: freeze, report any error, then always
 * show and unfreeze. DataSources, UserDataSources and ChooseFromLists are nested classes without
 * members.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Reflection;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// Loaded as type "DORBEFEN_4"; unlike the other three screens this one requires QualityControl
    /// together with Quality instead of Production.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new string[] { "DORBEFEN_4" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Quality)]
    internal class InspectorNcmrForm : AbstractFormInitializer
    {
        // Passes the SAP Business One Application object to the base initializer and adds no setup
        // of its own.
        public InspectorNcmrForm(Application application) : base(application)
        {
        }

        // PostSharp's Log aspect traces each call to this method.
        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // If Freeze itself throws, the catch block still reports the error and the finally
                // block still shows the form.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Visible is set before the freeze is released, so the form appears and repaints
                // once when Freeze(false) runs.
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
