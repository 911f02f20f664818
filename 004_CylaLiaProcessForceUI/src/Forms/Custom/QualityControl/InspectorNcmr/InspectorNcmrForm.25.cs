/*
 * Declares the initializer for the DORBEFEN_InsNcmr form, whose InitializeForm freezes the form
 * inside a try block. A failure there is shown on the status bar and registered with the exception
 * handler. The finally block then shows and unfreezes the form on both the success and the failure
 * path. The nested Controls, DataSources and ChooseFromLists classes are empty.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;
  using CylaLia.ProcessForce.Linking.QualityControl;
  using CylaLia.ProcessForce.Messages;
  using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr.Views;
  using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr.Views;
  using PostSharp.Patterns.Diagnostics;
  using SAPbouiCOM;
  using System;

  using UDOQualityMovementTypes = Linking.QualityControl.QualityMovementTypes;

  /// <summary>
  /// Binds the class to the DORBEFEN_InsNcmr form type, its XML layout, the DORBEFEN_4 entry and
  /// the ProcessForce and production licence types.
  /// </summary>
  [LoadForm("DORBEFEN_InsNcmr", "UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml",
      new string[] { "DORBEFEN_4" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.VersionProduction)]
  internal class InspectorNcmrForm : AbstractFormInitializer
  {
    // Only forwards the application object to the base initializer.
    public InspectorNcmrForm(Application application) : base(application)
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
        // Reports a freeze failure in two places: a status bar error for the user and a registered
        // error for the exception handler.
        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
      finally
      {
        // Runs on both paths, so Freeze(false) is called even when Freeze(true) threw.
        form.Visible = true;
        form.Freeze(false);
      }
    }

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
