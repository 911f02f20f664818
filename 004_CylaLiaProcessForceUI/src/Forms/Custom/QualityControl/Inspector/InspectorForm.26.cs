/*
 * Describes an XML form that needs the QualityControl licence type; initializing it only freezes
 * the form, then shows it and unfreezes it, and any error goes to the status bar and the error
 * handler.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Inspector;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
	/// <summary>
	/// Binds the class to an XML layout path, a form type list and the QualityControl licence type.
	/// </summary>
	[LoadForm("UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new[]{"DORBEFEN_46"}, RequiredLicenceType.QualityControl)]
    internal class InspectorForm : AbstractFormInitializer
	{
		public InspectorForm(Application application) : base(application)
		{
		} 

		// Showing and unfreezing happen in finally, so the form becomes visible even when
		// Freeze(true) throws.
		public override void InitializeForm(Form form)
		{
			try
			{
			    form.Freeze(true);
			}
			catch (Exception ex)
			{
				// The message key and the exception text go to the status bar before the error is
				// registered.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Visible=true;
				form.Freeze(false);
			}
		}

        // Empty holder classes; they declare no members.
        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
