/*
 * Prepares the inspector NCMR form by freezing it and then, in a finally block, making it visible
 * and unfrozen. The constructor only forwards the application object to the base initializer. The
 * same steps run whether or not freezing throws, and any exception is shown on the status bar and
 * registered before the form is displayed. The nested classes declare only parameterless
 * constructors.
 */
using CylaLia.Core.Common;
using CylaLia.Core.DataBinding;
using CylaLia.Core.Helpers;
using CylaLia.Core.Helpers.DocumentSerie;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.MatrixHandlers;
using CylaLia.Core.UI.Statics;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.DAL.Common;
using CylaLia.ProcessForce.DAL.Common.UDO;
using CylaLia.ProcessForce.DAL.QueryAdapters;
using CylaLia.ProcessForce.Mappers;
using CylaLia.ProcessForce.Models;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// Loads the DORBEFEN_InsNcmr layout for users holding either listed licence type. Many namespaces
    /// are imported, but the only setup here is freezing and showing the form.
    /// </summary>
    [LoadForm("DORBEFEN_InsNcmr", "UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml",
        new string[] { "DORBEFEN_4" }, RequiredLicenceType.Enterprise, RequiredLicenceType.Corporate_PLUS)]
    class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(Application application) : base(application)
        {
        }

        // Receives the opened form and changes only its visibility and freeze state.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // Reached only when Freeze(true) throws; the exception is handled here and not
                // passed to the caller.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Visible is set before Freeze(false), so the form is already displayed when
                // redrawing resumes.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Holds no fields or methods, only an empty public constructor.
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
