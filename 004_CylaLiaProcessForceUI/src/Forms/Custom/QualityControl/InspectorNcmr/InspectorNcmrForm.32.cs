/*
 * Sets up the inspector NCMR form. The initializer only freezes the form. Its finally block then
 * shows and unfreezes the form whether or not freezing threw, after any error is shown on the
 * status bar and registered. The nested Controls, DataSources and ChooseFromLists classes carry
 * nothing but constructors.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// Binds the initializer to its XML layout, the one form type in the array and two licence
    /// types. One of these is NonConformanceMaterialReport rather than the QualityControl type used
    /// by the defect and reason forms. The class has no access modifier, so it is internal.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new string[] { "DORBEFEN_4" }, RequiredLicenceType.NonConformanceMaterialReport, RequiredLicenceType.Basic)]
    class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(Application application) : base(application)
        {

        }

        // Leaves all form content as loaded; only freezing and visibility change here.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so a failure in the try block ends with the
                // message and the registration.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Always reached, so the form ends up visible and unfrozen.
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

            /// <summary>
            /// Nested empty class with only a constructor.
            /// </summary>
            internal class UserDataSources { public UserDataSources() { } }
        }
        #region ChooseFromLists
        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
        #endregion
    }
}
