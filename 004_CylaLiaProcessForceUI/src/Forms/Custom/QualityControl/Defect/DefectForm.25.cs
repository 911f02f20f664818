/*
 * Declares the initializer for the DORBEFEN_Defect form, whose InitializeForm freezes the form,
 * reports any exception raised while doing so, and in every case ends with the form visible and
 * unfrozen. The nested Controls, DataSources and ChooseFromLists classes declare no members.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;
  using CylaLia.ProcessForce.Linking.QualityControl;
  using CylaLia.ProcessForce.Messages;
  using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect.Views;
  using PostSharp.Patterns.Diagnostics;
  using SAPbouiCOM;
  using System;

  using UDOQualityMovementTypes = Linking.QualityControl.QualityMovementTypes;

  /// <summary>
  /// Ties the class to its form type id, the XML layout path, a one-entry string id array and the
  /// two licence types passed to the attribute.
  /// </summary>
  [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml",
      new string[] { "DORBEFEN_42" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.VersionProduction)]
  internal class DefectForm : AbstractFormInitializer
  {
    public DefectForm(Application application) : base(application)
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
        // Runs only if Freeze throws: the user sees the message on the status bar, and the
        // exception is also registered with the shared handler.
        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
      finally
      {
        // The finally block runs after success or failure, so the form is always shown and never
        // left frozen.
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
