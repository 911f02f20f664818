/*
 * Declares a form through the LoadForm attribute and, once the form exists, freezes it and then
 * shows it. The attribute links the form identifier to its XML layout and the licence types listed
 * with it. InitializeForm overrides the base initializer's setup step. The nested Controls,
 * DataSources, UserDataSources and ChooseFromLists classes have only empty parameterless
 * constructors.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Messages;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Core;
using CylaLia.ProcessForce.SAP.QualityControl.Defect;
using CylaLia.ProcessForce.Static;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
  /// <summary>
  /// Passes the form identifier, the XML layout path, a one-entry string array and the
  /// QualityControl and Standard licence types as attribute arguments.
  /// </summary>
  [LoadForm("DORBEFEN_Defect",
            @"UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml",
            new[] { "DORBEFEN_42" },
            RequiredLicenceType.QualityControl,
            RequiredLicenceType.Standard)]
  internal class DefectForm : AbstractFormInitializer
  {
    #region Constructors and Destructors

    public DefectForm(Application application)
      : base(application)
    {
    }

    #endregion Constructors and Destructors

    #region Public Methods and Operators

    public override void InitializeForm(Form form)
    {
      // An exception from Freeze is caught here. It is shown on the status bar under the form-init
      // message key and registered with ExceptionHandler, but not rethrown, so the caller of
      // InitializeForm never receives it.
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
          // The finally block runs whether Freeze succeeded or threw, so the form is made visible
          // and unfrozen on both paths.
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

    internal class DataSources
    {
      #region Constructors and Destructors

      public DataSources()
      {
      }

      #endregion Constructors and Destructors

      #region Nested Types

      internal class UserDataSources
      {
        #region Constructors and Destructors

        public UserDataSources()
        {
        }

        #endregion Constructors and Destructors
      }

      #endregion Nested Types
    }

    internal class ChooseFromLists
    {
      #region Constructors and Destructors

      public ChooseFromLists()
      {
      }

      #endregion Constructors and Destructors
    }

    #endregion Nested Types
  }
}
