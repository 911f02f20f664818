/*
 * Declares the initializer for the DORBEFEN_ReasonNcmr form. Its InitializeForm freezes the form,
 * reports any exception on the status bar and to the exception handler, then always makes the form
 * visible and unfreezes it. The nested Controls, DataSources and ChooseFromLists classes hold no
 * members.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;
  using CylaLia.ProcessForce.Linking.QualityControl;
  using CylaLia.ProcessForce.Messages;
  using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr.Views;
  using PostSharp.Patterns.Diagnostics;
  using SAPbouiCOM;
  using System;

  using UDOQualityMovementTypes = Linking.QualityControl.QualityMovementTypes;

  /// <summary>
  /// Names the form type, its XML layout file, the DORBEFEN_5 entry and the licence types the
  /// attribute requires.
  /// </summary>
  [LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml",
      new string[] { "DORBEFEN_5" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.VersionProduction)]
  internal class ReasonNcmrForm : AbstractFormInitializer
  {
    public ReasonNcmrForm(Application application) : base(application)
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
        // Executes only when Freeze throws; the exception message is both displayed and
        // registered.
        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
      finally
      {
        // Being in finally, these two steps leave the form shown and responsive whatever happened
        // in the try block.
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
      { }
    }

    internal class ChooseFromLists
    {
    }
  }
}
