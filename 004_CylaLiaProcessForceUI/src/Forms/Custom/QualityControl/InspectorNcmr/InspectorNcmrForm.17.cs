/*
 * Readies a form after loading: freezing is attempted inside a try block, and an exception is both
 * displayed on the status bar and registered with the core handler. The finally block then makes
 * the form visible and unfreezes it whether or not an exception occurred.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
  /// <summary>
  /// Associates this initializer with a form identifier, its XML layout file and a single-entry
  /// string array, under the two listed licence types.
  /// </summary>
  [LoadForm("DORBEFEN_InsNcmr", "UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new string[] { "DORBEFEN_4" },
    RequiredLicenceType.ProcessForce, RequiredLicenceType.ManufacturingAndQuality)]
  class InspectorNcmrForm : AbstractFormInitializer
  {
    public InspectorNcmrForm(Application application) : base(application)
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
        // Registers the same exception after the status-bar message, passing its message and the
        // exception object itself.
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
