/*
 * Sets up a Defect form after it is created. InitializeForm freezes the form, then shows it and
 * lifts the freeze in a finally block, so the form is displayed and unfrozen even when freezing
 * fails. A failure is reported on the status bar and to the exception handler. The nested classes
 * hold only empty constructors.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
	/// <summary>
	/// Registers this initializer for form type "DORBEFEN_Defect", built from the named XML file and
	/// available only under the listed licence types.
	/// </summary>
	[LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml",
			new string[] { "DORBEFEN_42" },
			CylaLia.Core.RequiredLicenceType.ProcessForce,
			CylaLia.Core.RequiredLicenceType.Basic)]
	class DefectForm : AbstractFormInitializer
	{
		public DefectForm(SAPbouiCOM.Application application)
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
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				// Runs on success and failure alike, undoing Freeze(true) and making the form
				// visible in both cases.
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
