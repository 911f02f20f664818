/*
 * Describes an XML form requiring the QualityControl licence type; initialization just freezes it,
 * then shows and unfreezes it in finally, reporting any exception.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
	[LoadForm("UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new[]{"DORBEFEN_50"}, RequiredLicenceType.QualityControl)]
	internal class TestPropertyGroupForm : AbstractFormInitializer
	{
		public TestPropertyGroupForm(Application application) : base(application)
		{
		} 

		// The form ends visible and unfrozen on both the success and the failure path.
		public override void InitializeForm(Form form)
		{
			try
			{
			    form.Freeze(true);
			}
			catch (Exception ex)
			{
				// An exception is shown on the status bar and then registered.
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
