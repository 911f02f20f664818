/*
 * Describes an XML form under the QualityControl licence type; its initializer only freezes the
 * form and then, in finally, shows and unfreezes it, sending any exception to the status bar and
 * error handler.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProperty
{
	[LoadForm("UI/Forms/Custom/QualityControl/TestProperty/DORBEFEN_TestPropertyForm.xml", new[] {"DORBEFEN_49"}, RequiredLicenceType.QualityControl)]
	internal class TestPropertyForm : AbstractFormInitializer
	{
		public TestPropertyForm(Application application) : base(application)
		{
		} 

		// Because visibility and unfreezing sit in finally, a failed freeze still leaves the form
		// shown and redrawing.
		public override void InitializeForm(Form form)
		{
			try
			{
			    form.Freeze(true);
			}
			catch (Exception ex)
			{
				// Reports the failure by message key and exception text, then registers it.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Visible=true;
				form.Freeze(false);
			}
		}

        // Empty nesting classes; Controls.Words.Columns and DataSources.UserDataSources.Words
        // declare nothing.
        internal class Controls
        {
            internal class Words
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Words
                {
                }
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
