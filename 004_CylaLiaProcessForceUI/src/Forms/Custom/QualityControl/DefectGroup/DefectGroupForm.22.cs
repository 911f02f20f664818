/*
 * Sets up a Defect Group form after creation with the same steps as the other quality-control
 * initializers: freeze the form, report any failure, then show and unfreeze it in a finally block.
 * Its nested Controls class has only an empty constructor.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Tools;
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
	/// <summary>
	/// Binds form type "DORBEFEN_DefectGrp" to its XML layout; the licence types gate when it can
	/// open.
	/// </summary>
	[LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml",
			new string[] { "DORBEFEN_43" },
			CylaLia.Core.RequiredLicenceType.ProcessForce,
			CylaLia.Core.RequiredLicenceType.Basic)]
	class DefectGroupForm : AbstractFormInitializer
	{
		public DefectGroupForm(SAPbouiCOM.Application application)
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
				// The exception text is passed as the argument to the localized error message, and
				// the same exception is then registered with the handler.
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
	}
}
