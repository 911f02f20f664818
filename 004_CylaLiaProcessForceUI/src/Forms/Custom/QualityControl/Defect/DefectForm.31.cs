/*
 * Prepares the defect form after the framework loads it from the XML in the attribute.
 * InitializeForm freezes the form, reports any exception, and in every case shows and unfreezes
 * it. The nested Controls, DataSources and ChooseFromLists classes have no members.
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


namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// The form is loaded from this XML under type "DORBEFEN_42" and opens only when the Production
    /// and Quality licences allow it.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new string[] { "DORBEFEN_42" }, RequiredLicenceType.Production, RequiredLicenceType.Quality)]
    internal class DefectForm : AbstractFormInitializer
    {
        public DefectForm(Application application) : base(application)
        {
        }

        // PostSharp's Log aspect records entry to and exit from each call of this override.
        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                
            }
            catch (Exception ex)
            {
                // The key selects a localized error message, and the exception text is its only
                // argument.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs even after an error, so the user still sees the form, and it releases
                // the Freeze(true) taken in the try block.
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
