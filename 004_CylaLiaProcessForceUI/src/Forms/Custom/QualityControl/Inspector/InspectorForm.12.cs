using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
	/// <summary>
	/// Registers form type DORBEFEN_Inspector with its XML layout under the Base and Free licence
	/// types.
	/// </summary>
	[LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[] { "DORBEFEN_46" }, RequiredLicenceType.Base, RequiredLicenceType.Free)]
	internal class InspectorForm : AbstractFormInitializer
	{
		public InspectorForm(SAPbouiCOM.Application application) : base(application)
		{
		}

		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			try
			{
				// Any further setup must run after this freeze and before the finally, which
				// unfreezes.
				form.Freeze(true);
			}
			catch (System.Exception ex)
			{
				// Not rethrown: the user gets a status bar message and a logged error, and the
				// form still opens.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				// Visible is set before unfreezing, so the form appears once in its final state.
				form.Visible = true;
				// Must pair with Freeze(true); leaving it out would keep the form from repainting.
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
