/*
 * Initializes a form on load by freezing it, reporting any failure both on the status bar and to
 * the exception handler, and finally showing and unfreezing it.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
  /// <summary>
  /// Binds this initializer to its form identifier and XML layout, with a one-entry string array
  /// and two licence types.
  /// </summary>
  [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new string[] { "DORBEFEN_43" },
    RequiredLicenceType.ProcessForce, RequiredLicenceType.ManufacturingAndQuality)]
  class DefectGroupForm : AbstractFormInitializer
  {
    public DefectGroupForm(Application application) : base(application)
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
        // Shows the exception text under the shared form-initialization message key, the same key
        // the other forms here use.
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
