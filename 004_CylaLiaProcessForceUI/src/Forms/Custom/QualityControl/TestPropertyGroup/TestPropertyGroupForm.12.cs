using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
	/// <summary>
	/// Registers this initializer for form type DORBEFEN_TestPrpGrp, built from the listed XML file
	/// and available under the Base and Free licence types.
	/// </summary>
	[LoadForm("DORBEFEN_TestPrpGrp", "UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new string[] { "DORBEFEN_50" }, RequiredLicenceType.Base, RequiredLicenceType.Free)]
	internal class TestPropertyGroupForm : AbstractFormInitializer
	{
		public TestPropertyGroupForm(SAPbouiCOM.Application application) : base(application)
		{
		}

		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			try
			{
				form.Freeze(true);
			}
			catch (System.Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				// Runs even when setup fails, so the user still sees the form and it never stays
				// frozen.
				form.Visible = true;
				// Balances the Freeze(true) above; a frozen form stops repainting.
				form.Freeze(false);
			}
		}

		/// <summary>
		/// Class has been auto generated
		/// </summary>
		internal class Controls
		{
			public Controls()
			{ }
		}
	}
}
