/*
 * Describes an XML form under the QualityControl licence type; initialization freezes the form and
 * then, in finally, shows and unfreezes it, with any exception reported.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocolGroup
{
	[LoadForm("UI/Forms/Custom/QualityControl/TestProtocolGroup/DORBEFEN_TestProtocolGroupForm.xml", new[]{"DORBEFEN_52"}, RequiredLicenceType.QualityControl)]
	internal class TestProtocolGroupForm : AbstractFormInitializer
	{
		public TestProtocolGroupForm(Application application) : base(application)
		{
		} 

		// No setup runs between the freeze and the finally block, so loading just displays the
		// form.
		public override void InitializeForm(Form form)
		{
			try
			{
                form.Freeze(true);
			}
			catch (Exception ex)
			{
				// The failure is shown on the status bar, then registered with its exception.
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
