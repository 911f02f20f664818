/*
 * Binds an XML form layout to a form initializer. When the form is loaded, the initializer freezes
 * the form, reports any failure through the status bar and the error handler, and in every case
 * ends by showing the form and unfreezing it.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    /// <summary>
    /// The attribute ties this class to its XML layout file, the listed form identifier and the two
    /// required licence types.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[] {"DORBEFEN_46"}, RequiredLicenceType.ClientGui, RequiredLicenceType.SOFT)]
    class InspectorForm : AbstractFormInitializer
    {
        public InspectorForm(SAPbouiCOM.Application application) : base(application)
        {
        }


        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);               
            }
            catch (Exception exc)
            {                
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] {exc.Message});
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // The finally block runs whether or not the try block threw, so even after an
                // error the form is shown and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // UI Controls
        internal class Controls
        {
        }

        // Data sources
        internal class DataSources
        {
            // User data sources
            internal class UserDataSources
            {
            }
        }

        // Choose from list elements
        internal class ChooseFromLists
        {
        }
    }
}
