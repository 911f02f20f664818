/*
 * Describes an XML form under the QualityControl licence type; initializing it only freezes the
 * form, then makes it visible and unfrozen, reporting any failure to the status bar and error
 * handler.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
	[LoadForm("UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new[]{"DORBEFEN_44"}, RequiredLicenceType.QualityControl)]
    internal class ReasonForm : AbstractFormInitializer
	{
		public ReasonForm(Application application) : base(application)
		{
		} 

		// The finally block undoes the freeze and shows the form whether or not the try block
		// failed.
		public override void InitializeForm(Form form)
		{
			try
			{
			    form.Freeze(true);
			}
			catch (Exception ex)
			{
				// The error is shown to the user first, then registered with the exception
				// attached.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Visible=true;
				form.Freeze(false);
			}
		}

        // The nested classes are empty and carry no identifiers.
        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
