/*
 * Wires a form, loaded from an XML layout, to a DAO, view model and view, each built from the one
 * before it, with the form frozen while they are set up.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.DataAccess.DAO.FormImplementations.QualityControl.ComplaintGroup;
using System;
using CylaLia.ProcessForce.MVVM.ViewModelsPF.Implementations.QualityControl.ComplaintGroup;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ComplaintGroup {
	[LoadForm("UI/Forms/Custom/QualityControl/ComplaintGroup/DORBEFEN_ComplaintGroupForm.xml",
			  new string[] { "DORBEFEN_CGR" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
	internal class ComplaintGroupForm : AbstractFormInitializer {
        public ComplaintGroupForm(Application application) : base(application)
        {
		}

		#region InitializeForm

		public override void InitializeForm(Form form) {
			try {
                form.Freeze(true);
                // The DAO is built from the form's own info, the view model from the DAO and this
                // initializer, and the view from the view model.
                var dao = new ComplaintGroupDAO(form.ToDAOFormInfo());
                var vm = new ComplaintGroupViewModel(dao, this);
                var view = new ComplaintGroupView(vm);
                form.Show();
			} catch (Exception ex) {
				// On failure the error is shown on the status bar and then registered.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			} finally {
				// Runs even after an exception, so the form is always left visible and unfrozen.
				form.Visible = true;
				form.Freeze(false);
			}
		}

		internal class Controls {
		}
		#endregion InitializeForm
	}
}
