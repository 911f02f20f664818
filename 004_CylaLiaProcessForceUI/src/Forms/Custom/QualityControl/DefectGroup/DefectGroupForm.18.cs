/*
 * Declares a form through the LoadForm attribute and, once the form exists, freezes it and then
 * shows it. Only the form identifier, the XML layout path and the string array passed to the
 * attribute differ from the other forms' setup, and the nested Controls class has only an empty
 * constructor.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Messages;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Core;
using CylaLia.ProcessForce.SAP.QualityControl.DefectGroup;
using CylaLia.ProcessForce.Static;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
  /// <summary>
  /// Passes the form identifier, the XML layout path, a one-entry string array and the
  /// QualityControl and Standard licence types as attribute arguments.
  /// </summary>
  [LoadForm("DORBEFEN_DefectGrp",
            @"UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml",
            new[] { "DORBEFEN_43" },
            RequiredLicenceType.QualityControl,
            RequiredLicenceType.Standard)]
  internal class DefectGroupForm : AbstractFormInitializer
  {
    #region Constructors and Destructors

    public DefectGroupForm(Application application)
      : base(application)
    {
    }

    #endregion Constructors and Destructors

    #region Public Methods and Operators

    public override void InitializeForm(Form form)
    {
      // A failure in Freeze is reported on the status bar and registered with ExceptionHandler,
      // then swallowed, so InitializeForm returns normally.
      try
      {
        form.Freeze(true);
      }
      catch (Exception ex)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError",
                                           ex.Message);
        ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
      finally
      {
        {
          // The finally block runs after both success and a caught failure, so the form always
          // ends visible and unfrozen.
          form.Visible = true;
          form.Freeze(false);
        }
      }
    }

    #endregion Public Methods and Operators

    #region Nested Types

    internal class Controls
    {
      #region Constructors and Destructors

      public Controls()
      {
      }

      #endregion Constructors and Destructors
    }

    #endregion Nested Types
  }
}
