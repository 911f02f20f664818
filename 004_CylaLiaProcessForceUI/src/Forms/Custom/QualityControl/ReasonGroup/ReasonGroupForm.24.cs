/*
 * Initializes the reason group form loaded from its XML layout: it freezes the form, catches and
 * reports any error, then shows and unfreezes the form unconditionally. The nested Controls class
 * has no members.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Core;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using RequiredLicenceType = CylaLia.Core.Product.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    /// <summary>
    /// The layout path, the one-element identifier array and the Base and ProductionP3 licence
    /// values are all given to LoadForm here.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] { "DORBEFEN_45" }, RequiredLicenceType.Base, RequiredLicenceType.ProductionP3)]
    class ReasonGroupForm : AbstractFormInitializer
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
            catch (Exception e)
            {
                // Every form here uses this same message key for an initialization error.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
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
