/*
 * Describes an XML form with the QualityControl licence type whose initialization freezes the form
 * and then, in finally, makes it visible and unfrozen, reporting any exception.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonGroup;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
	[LoadForm("UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new[]{"DORBEFEN_45"}, RequiredLicenceType.QualityControl)]
    internal class ReasonGroupForm : AbstractFormInitializer
	{
		public ReasonGroupForm(Application application) : base(application)
		{
		} 

		// Nothing is set up between freezing and unfreezing, so a load only shows the form.
		public override void InitializeForm(Form form)
		{
			try
			{
				form.Freeze(true);
			}
			catch (Exception ex)
			{
				// Failures go to the status bar and the error handler.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Visible=true;
				form.Freeze(false);
			}
		}

        // Empty class.
        internal class Controls
        {
            
        }
    }
}
