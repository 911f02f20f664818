/*
 * Sets up a form for display once loaded; a failed freeze is surfaced on the status bar and passed
 * to the core exception handler, and the form is then made visible and unfrozen regardless of the
 * outcome.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
  /// <summary>
  /// Links this initializer to its form identifier, XML layout path and a one-entry string array,
  /// alongside two licence types.
  /// </summary>
  [LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new string[] { "DORBEFEN_5" },
    RequiredLicenceType.ProcessForce, RequiredLicenceType.ManufacturingAndQuality)]
  class ReasonNcmrForm : AbstractFormInitializer
  {
    public ReasonNcmrForm(Application application) : base(application)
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
        // Placed in finally so the form is displayed and released from freezing whether or not the
        // try block threw.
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
