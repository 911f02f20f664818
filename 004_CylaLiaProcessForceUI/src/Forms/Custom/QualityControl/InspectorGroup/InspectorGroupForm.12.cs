using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
	/// <summary>
	/// Registers form type DORBEFEN_InspectorGrp with its XML layout under the Base and Free licence
	/// types.
	/// </summary>
	[LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new string[] { "DORBEFEN_47" }, RequiredLicenceType.Base, RequiredLicenceType.Free)]
	internal class InspectorGroupForm : AbstractFormInitializer
	{
		public InspectorGroupForm(SAPbouiCOM.Application application) : base(application)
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
				// The failure is reported and logged, then swallowed, so the finally block still
				// runs.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				// Runs on success and on failure, so the form is always shown and unfrozen.
				form.Visible = true;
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
