/*
 * Sets up the defect form with the same pattern as the other simple quality control forms. The
 * initializer only freezes the form. The finally block makes the form visible and unfreezes it,
 * even when freezing throws and the error has been shown and registered. The nested Controls,
 * DataSources and ChooseFromLists classes have only constructors.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events.Helpers;
using System;
using CylaLia.ProcessForce.API.Core.MarkerTypes;
using CylaLia.Core.UI.Events.EventProperties;
using CylaLia.Core.UI.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.User;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr;
using CylaLia.ProcessForce.API.Documents.QualityControl.Ncmr;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.ProcessForce.UI.Events.Wizards;
using CylaLia.ProcessForce.API.Interfaces.Documents.QualityControl.ComplaintReason;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ComplaintReason;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.NcmrTransaction;
using CylaLia.ProcessForce.UI.Events.Helpers.DocumentAudit;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.CostAccounting.Extensions;
using CylaLia.ProcessForce.UI.Events.Helpers.MatrixHelpers;
using CylaLia.ProcessForce.UI.Events.Helpers.MatrixHelpers.MatrixLoader;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.CapacityCalendarControl;
using CylaLia.ProcessForce.Scheduling.UI.CompareWindow;
using CylaLia.ProcessForce.UI.Events.Helpers.MatrixHelpers.MatrixActions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// Binds the initializer to the defect form XML, the one form type in the array and two licence
    /// types. The class has no access modifier, so it is internal to its assembly.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new string[] {"DORBEFEN_42"}, RequiredLicenceType.QualityControl, RequiredLicenceType.Basic)]
    class DefectForm : AbstractFormInitializer
    {
        public DefectForm(Application application) :base(application)
        {

        }

        // No data or controls are set here; the method changes only the frozen state and
        // visibility.
        public override void  InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Both the status bar message and the registered error use ex.Message, and the
                // exception itself is also passed to the handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs after the try or the catch, so the form is shown in both cases.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls() { }
        }

        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources
            {
                public UserDataSources() { }

            }        
        }   
        #region ChooseFromLists
        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
        #endregion
    }
}
