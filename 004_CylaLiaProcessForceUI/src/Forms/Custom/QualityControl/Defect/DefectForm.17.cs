/*
 * Prepares a form for display after it is loaded: the form is frozen, any failure is shown on the
 * status bar and registered with the core exception handler, and the form is then shown and
 * unfrozen whatever happened.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
  /// <summary>
  /// Ties this initializer to a form identifier, an XML layout path and a one-item string array,
  /// and names the two licence types the attribute lists.
  /// </summary>
  [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new string[] {"DORBEFEN_42"},
    RequiredLicenceType.ProcessForce, RequiredLicenceType.ManufacturingAndQuality)]
  class DefectForm:AbstractFormInitializer
  {
    public DefectForm(Application application) : base(application)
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
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
      finally
      {
        // Runs even when freezing threw, so a failed freeze still ends with a visible, unfrozen
        // form.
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
