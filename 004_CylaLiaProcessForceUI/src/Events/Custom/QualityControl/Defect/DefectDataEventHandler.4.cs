/*
 * Handles SAP Business One form data events for the form type DORBEFEN_Defect. Before add, update
 * and delete, it builds an IDefect object from the form's current values and either lets that
 * object check and write back into the form or cancels the event with a translated message. After
 * add, and before a permitted delete, it blanks the four user data sources DfGrCodDs, DfGrNamDs,
 * DfGrRmkDs and DfUseDs. After load, it refills the form from a freshly read object. The update
 * pair shares state: OnFormDataUpdateBefore stores the form and object in the class members
 * tempForm and tempUdo, and OnFormDataUpdateAfter reads them, so the before event must run first.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Defect")]
    internal partial class DefectDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a new Defect object from the form with LoadFromForm, then lets
        /// LoadToFormBeforeAdd check it and write back. A false result cancels the add with the
        /// object's ErrorDescription, and any exception cancels it with the exception message and
        /// logs it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the object reads and writes its fields.
                // The finally block unfreezes and releases the form on every path, including a
                // cancelled or failed add.
                tempForm.Freeze(true);
                var tempUdo = (IDefect)UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a successful add, blanks the four user data sources so their values do not stay on
        /// the form once the record is saved.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;

            // Access user datasources
            var dfGrCodDsUserDS = userDataSources.Item("DfGrCodDs");
            var dfGrNamDsUserDS = userDataSources.Item("DfGrNamDs");
            var dfGrRmkDsUserDS = userDataSources.Item("DfGrRmkDs");
            var dfUseDsUserDS = userDataSources.Item("DfUseDs");

            try
            {
                form.Freeze(true);

                dfGrCodDsUserDS.ValueEx = "";
                dfGrNamDsUserDS.ValueEx = "";
                dfGrRmkDsUserDS.ValueEx = "";
                dfUseDsUserDS.ValueEx = "";
            }
            finally
            {
                // Release all COM objects
                form.Freeze(false);
                // Children are released before their parents: the four data sources first, then
                // the UserDataSources collection, the DataSources object and finally the form
                // itself.
                Memory.ReleaseComObject(dfUseDsUserDS);
                Memory.ReleaseComObject(dfGrRmkDsUserDS);
                Memory.ReleaseComObject(dfGrNamDsUserDS);
                Memory.ReleaseComObject(dfGrCodDsUserDS);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike add and delete, this stores the form and object in the shared tempForm and
        /// tempUdo rather than in locals. It neither freezes nor releases the form, because
        /// OnFormDataUpdateAfter reuses both.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IDefect)UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        /// <summary>
        /// Writes the object kept by OnFormDataUpdateBefore back into the stored form with
        /// LoadToForm. Freeze(false) appears in both branches so the form is unfrozen whether or
        /// not LoadToForm succeeds.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                tempForm.Freeze(false);
                // Errors here go to the status bar rather than to SetBubbleEvent, as the update
                // has already taken place by this after event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        /// <summary>
        /// Checks CanDelete on an object loaded from the form. A refusal cancels the delete with a
        /// fixed translated message; otherwise the four user data sources are blanked before the
        /// delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = (IDefect)UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    var dataSources = tempForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;

                    // Access user datasources
                    var dfGrCodDsUserDS = userDataSources.Item("DfGrCodDs");
                    var dfGrNamDsUserDS = userDataSources.Item("DfGrNamDs");
                    var dfGrRmkDsUserDS = userDataSources.Item("DfGrRmkDs");
                    var dfUseDsUserDS = userDataSources.Item("DfUseDs");

                    // The inner finally releases the data source objects even if setting a value
                    // throws. That exception still reaches the outer catch, which cancels the
                    // delete.
                    try
                    {
                        dfGrCodDsUserDS.ValueEx = "";
                        dfGrNamDsUserDS.ValueEx = "";
                        dfGrRmkDsUserDS.ValueEx = "";
                        dfUseDsUserDS.ValueEx = "";
                    }
                    finally
                    {
                        // Release all COM objects
                        Memory.ReleaseComObject(dfUseDsUserDS);
                        Memory.ReleaseComObject(dfGrRmkDsUserDS);
                        Memory.ReleaseComObject(dfGrNamDsUserDS);
                        Memory.ReleaseComObject(dfGrCodDsUserDS);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Reads the loaded record into a new object and lets LoadToFormAfterLoad fill the form
        /// from it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = (IDefect)UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                ((UIUDOBean)tempUdo).LoadToFormAfterLoad(tempForm);
                // A form in view mode keeps that mode. Any other mode is set to OK mode after the
                // fill, so the freshly loaded record shows no pending changes.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exc)
            {
                // Load errors are only shown and logged; nothing is cancelled here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx equals the same type named in the EnableEvent
        /// attribute. The comparison is an exact, case-sensitive string match.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
        }
    }
}
