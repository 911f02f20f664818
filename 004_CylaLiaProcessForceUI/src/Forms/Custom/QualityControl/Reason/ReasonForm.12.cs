using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
	/// <summary>
	/// Registers form type DORBEFEN_Reason with its XML layout, and ties it to the Base and Free
	/// licence types.
	/// </summary>
	[LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[] { "DORBEFEN_44" }, RequiredLicenceType.Base, RequiredLicenceType.Free)]
	internal class ReasonForm : AbstractFormInitializer
	{
		public ReasonForm(SAPbouiCOM.Application application) : base(application)
		{
		}

		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			try
			{
				// Freezing stops repaints while the form is set up; any setup steps belong inside
				// this try.
				form.Freeze(true);
			}
			catch (System.Exception ex)
			{
				// Failures are both shown on the status bar and logged, and are not rethrown, so
				// opening the form goes on.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				// Shown in finally so that a failed setup still leaves a visible, unfrozen form.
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

		/// <summary>
		/// Class has been auto generated
		/// </summary>
		internal class DataSources
		{
			public DataSources()
			{ }

			/// <summary>
			/// Class has been auto generated
			/// </summary>
			internal class UserDataSources
			{
				public UserDataSources()
				{ }
			}
		}

		/// <summary>
		/// Class has been auto generated
		/// </summary>
		internal class ChooseFromLists
		{
			public ChooseFromLists()
			{ }
		}
	}
}
