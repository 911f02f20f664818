/*
 * Declares the initializer for the DORBEFEN_DefectGrp form, which follows a freeze, report and
 * show pattern. Any exception from freezing is displayed and registered, and the form is then made
 * visible and unfrozen regardless. The only nested class is an empty Controls class.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;
  using CylaLia.ProcessForce.Linking.QualityControl;
  using CylaLia.ProcessForce.Messages;
  using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup.Views;
  using PostSharp.Patterns.Diagnostics;
  using SAPbouiCOM;
  using System;

  using UDOQualityMovementTypes = Linking.QualityControl.QualityMovementTypes;

  [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml",
      new string[] { "DORBEFEN_43" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.VersionProduction)]
  internal class DefectGroupForm : AbstractFormInitializer
  {
    // Hands the SAP Business One UI application object to the base initializer; nothing else is
    // set up here.
    public DefectGroupForm(Application application) : base(application)
    {
    }

    public override void InitializeForm(SAPbouiCOM.Form form)
    {
      try
      {
        form.Freeze(true);
      }
      catch (Exception ex)
      {
        // Reached only when Freeze fails; the same message goes to the status bar and to the
        // exception handler.
        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
      finally
      {
        // Visibility and unfreezing sit in finally, so a failed freeze still leaves a usable,
        // displayed form.
        form.Visible = true;
        form.Freeze(false);
      }
    }

    internal class Controls
    {
    }
  }
}
