/*
 * Prepares the complaint reason screen in the same way as other initializers. The InitializeForm
 * override freezes the form, reports any exception to the status bar and the exception handler,
 * and then shows and unfreezes it. The nested Controls, DataSources, UserDataSources and
 * ChooseFromLists classes only have empty constructors and hold no state.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ComplaintReason
{
    /// <summary>
    /// Binds this initializer to the stored layout and the "DORBEFEN_CRS" identifier, and requires the
    /// COST_ACCOUNTING licence before the screen is used.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm("UI/Forms/Custom/QualityControl/ComplaintReason/DORBEFEN_ComplaintReasonForm.xml", new string[]
    {
    "DORBEFEN_CRS"
    }, RequiredLicenceType.COST_ACCOUNTING)]
    class ComplaintReasonForm : AbstractFormInitializer
    {
        public ComplaintReasonForm(Application application) : base(application) { }

        internal class Controls
        {
            public Controls()
            {

            }
        }
        // UserDataSources is nested inside DataSources, so it is referred to as
        // DataSources.UserDataSources.
        internal class DataSources
        { 
            public DataSources()
            { }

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
            { }
        }

        // An exception from Freeze is caught and reported rather than passed on to the caller. The
        // finally block runs after both the normal path and the error path, so the form is made
        // visible and unfrozen either way.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

    }
}
