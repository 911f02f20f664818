/*
 * Binds an inspector form layout to an initializer whose only setup is to freeze the form, report
 * any failure, and then always show and unfreeze it. The nested Controls, DataSources,
 * UserDataSources and ChooseFromLists classes declare nothing beyond empty constructors.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Core;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using RequiredLicenceType = CylaLia.Core.Product.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    /// <summary>
    /// The attribute pairs the class with an XML layout path, a single string identifier and two
    /// RequiredLicenceType values.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[] { "DORBEFEN_46" }, RequiredLicenceType.Base, RequiredLicenceType.ProductionP3)]
    class InspectorForm : AbstractFormInitializer
    {
        public InspectorForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                // The error is reported twice: once to the status bar under the shared form-init
                // message key, and once to ExceptionHandler with the exception attached.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This runs even when Freeze(true) threw, so the form is shown and unfrozen on
                // every path.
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
