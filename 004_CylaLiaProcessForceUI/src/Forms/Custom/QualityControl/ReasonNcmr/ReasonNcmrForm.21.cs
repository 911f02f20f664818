/*
 * Sets up a Reason NCMR form after it is created. The form is frozen, and a failure in that step
 * is shown on the status bar and registered with the exception handler. The form is then made
 * visible and unfrozen whatever the outcome. The nested classes declare no members beyond empty
 * constructors.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
	/// <summary>
	/// Binds form type "DORBEFEN_ReasonNcmr" to its XML layout; it opens only under the listed licence
	/// types.
	/// </summary>
	[LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml",
			new string[] { "DORBEFEN_5" },
			CylaLia.Core.RequiredLicenceType.ProcessForce,
			CylaLia.Core.RequiredLicenceType.Basic)]
	class ReasonNcmrForm : AbstractFormInitializer
	{
		public ReasonNcmrForm(SAPbouiCOM.Application application)
			: base(application)
		{
		}

		public override void InitializeForm(Form form)
		{
			try
			{
				form.Freeze(true);
			}
			catch (Exception ex)
			{
				// Uses the same message key as the other quality-control initializers, so each
				// reports an init failure with the same text plus the exception message.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Visible = true;
				form.Freeze(false);
			}
		}

		internal class Controls
		{
			public Controls()
			{
			}
		}

		internal class DataSources
		{
			public DataSources()
			{
			}

			internal class UserDataSources
			{
				public UserDataSources()
				{
				}
			}
		}

		internal class ChooseFromLists
		{
			public ChooseFromLists()
			{
			}
		}
	}
}
