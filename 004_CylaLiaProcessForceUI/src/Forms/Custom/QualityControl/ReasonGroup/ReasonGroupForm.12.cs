using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
	/// <summary>
	/// Registers form type DORBEFEN_ReasonGrp with its XML layout under the Base and Free licence
	/// types.
	/// </summary>
	[LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] { "DORBEFEN_45" }, RequiredLicenceType.Base, RequiredLicenceType.Free)]
	internal class ReasonGroupForm : AbstractFormInitializer
	{
		public ReasonGroupForm(SAPbouiCOM.Application application) : base(application)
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
				// The error is shown and logged but swallowed; the finally block still displays
				// the form.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Visible = true;
				// Always undoes the freeze, even when Freeze(true) itself threw.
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
