/*
 * Binds an initializer to the reason group layout named in its LoadForm attribute. The constructor
 * forwards the application to the base class, and InitializeForm only wraps freezing, error
 * reporting and the final show and unfreeze.
 */
#pragma warning disable 1591

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;
    using System;

 
    /// <summary>
    /// Opens from the layout file under form type DORBEFEN_ReasonGrp; a ProcessForce or Trial licence
    /// allows it, and DORBEFEN_45 is passed as the attribute's string list.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] { "DORBEFEN_45" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Trial)]
    internal class ReasonGroupForm : AbstractFormInitializer
    {
        public ReasonGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Redrawing stays suspended until the matching Freeze(false) in the finally block.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block shows and unfreezes the form whether Freeze succeeded or its
                // error was reported, so the form is displayed either way.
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
#pragma warning restore 1591
