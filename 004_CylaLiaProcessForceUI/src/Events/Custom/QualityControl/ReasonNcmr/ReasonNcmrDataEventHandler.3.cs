/*
 * Handles SAP Business One data events (add, update, delete, load) for the DORBEFEN_ReasonNcmr
 * form by routing each one through a ReasonNcmr document object built by UdoFactoryClass and
 * filled from the form with LoadFromForm. The before-add, before-update and before-delete handlers
 * cancel the event through SetBubbleEvent with a translated message when the document rejects the
 * data or an exception occurs. Update is split over two calls: OnFormDataUpdateBefore stores the
 * form and document in the instance fields tempForm and tempUdo, and OnFormDataUpdateAfter reuses
 * them, so it depends on the before-update call having run for the same form. After a successful
 * add, and before an allowed delete, the four user data sources RnGrCodDs, RnGrNamDs, RnGrRmkDs
 * and RnUseDs are emptied.
 */
using System;
using CylaLia.Core.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Interfaces;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using CylaLia.ProcessForce.UI.Tools.CustomForms;
using SAPbouiCOM;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    internal partial class ReasonNcmrDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Validates a new record: the document checks the form contents in LoadToFormBeforeAdd,
        /// and a false result stops the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes it;
                // the finally block unfreezes it even if an exception is thrown.
                form.Freeze(true);

                // A fresh document is created on every call, so nothing carries over from one add
                // to the next.
                IReasonNcmr tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    // The document's ErrorDescription is inserted into the translated message, so
                    // the user sees why the add was refused.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so a failed check never lets the record be
                // saved, and the error is logged as well.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs once the add has succeeded and blanks the four user data sources so the form starts
        /// empty for the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            DataSource dataSource = form.DataSources;
            UserDataSources dataSources = dataSource.UserDataSources;
            UserDataSource dataSourceRteCode = dataSources.Item("RnGrCodDs");
            UserDataSource dataSourceRteName = dataSources.Item("RnGrNamDs");
            UserDataSource dataSourceRteRemarks = dataSources.Item("RnGrRmkDs");
            UserDataSource dataSourceRteDefaultValue = dataSources.Item("RnUseDs");

            try
            {
                form.Freeze(true);

                dataSourceRteCode.ValueEx = "";
                dataSourceRteName.ValueEx = "";
                dataSourceRteRemarks.ValueEx = "";
                dataSourceRteDefaultValue.ValueEx = "";
            }
            finally
            {
                // The COM objects are released child first: each data source, then the collection,
                // then DataSources, then the form.
                form.Freeze(false);
                Memory.ReleaseComObject(dataSourceRteDefaultValue);
                Memory.ReleaseComObject(dataSourceRteRemarks);
                Memory.ReleaseComObject(dataSourceRteName);
                Memory.ReleaseComObject(dataSourceRteCode);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The form and document go into instance fields instead of locals, and the form is not
        /// released here, because OnFormDataUpdateAfter goes on working with the same objects.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // Returning false from LoadToFormBeforeUpdate cancels the update and shows the
                    // document's ErrorDescription.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the stored document back onto the stored form with LoadToForm, then unfreezes and
        /// releases the form on both the success path and the error path.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.tempUdo as UIUDOBean).LoadToForm(this.tempForm);
                this.tempForm.Freeze(false);
                Memory.ReleaseComObject(this.tempForm);
            }
            catch (Exception ex)
            {
                this.tempForm.Freeze(false);
                Memory.ReleaseComObject(this.tempForm);
                // This runs after the update, so an error is shown on the status bar and logged
                // rather than cancelling the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IReasonNcmr tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // When CanDelete returns false, the delete is cancelled with a fixed message that
                // gives no details.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // Only when a delete is allowed are the four user data sources cleared; the
                    // inner finally releases their COM objects, and the outer finally releases the
                    // form.
                    DataSource dataSource = form.DataSources;
                    UserDataSources dataSources = dataSource.UserDataSources;
                    UserDataSource dataSourceRteCode = dataSources.Item("RnGrCodDs");
                    UserDataSource dataSourceRteName = dataSources.Item("RnGrNamDs");
                    UserDataSource dataSourceRteRemarks = dataSources.Item("RnGrRmkDs");
                    UserDataSource dataSourceRteDefaultValue = dataSources.Item("RnUseDs");

                    try
                    {
                        dataSourceRteCode.ValueEx = "";
                        dataSourceRteName.ValueEx = "";
                        dataSourceRteRemarks.ValueEx = "";
                        dataSourceRteDefaultValue.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dataSourceRteDefaultValue);
                        Memory.ReleaseComObject(dataSourceRteRemarks);
                        Memory.ReleaseComObject(dataSourceRteName);
                        Memory.ReleaseComObject(dataSourceRteCode);
                        Memory.ReleaseComObject(dataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // After a record loads, LoadToFormAfterLoad lets the document adjust the form to
                // match the loaded data.
                IReasonNcmr tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);

                // A form in view mode stays read-only. Any other mode, such as update mode, is set
                // to OK mode so the freshly loaded record does not count as edited.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_ReasonNcmr are handled. Every other form's data events are
        /// skipped.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive: "DORBEFEN_ReasonNcmr" returns true,
            // while any other form type string, even one that differs only in letter case, returns
            // false.
            bool BubbleEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonNcmr";
            return BubbleEvent;
        }
    }
}
