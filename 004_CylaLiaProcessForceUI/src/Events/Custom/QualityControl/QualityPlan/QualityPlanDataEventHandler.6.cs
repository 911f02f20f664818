/*
 * Handles SAP Business One data events for the quality plan form. Before add, update and delete,
 * each handler builds a quality plan document from the form's fields and cancels the event with a
 * translated message when the document rejects it. After update and after load, it writes document
 * state back onto the form. Update is split across two handlers: the before-update handler stores
 * the form and document in the tempForm and tempUdo fields, and the after-update handler reads
 * them. Every handler freezes the form while it works and releases its COM references in the end.
 */
using System;

using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    internal partial class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        public QualityPlanDataEventHandler()
        {
        }

        /// <summary>
        /// The add is vetoed with the document's ErrorDescription when LoadToFormBeforeAdd returns
        /// false. The finally block unfreezes and releases the form on every path, including
        /// exceptions.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // The direct cast throws InvalidCastException if the factory returns something
                // other than an IQualityPlan. The catch below turns that into a cancelled add.
                var udo = (IQualityPlan)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);

                // The as casts yield null when udo is not a UIUDOBean. The resulting
                // NullReferenceException also lands in the catch and cancels the add.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((API.Core.IUDOBean)udo).ErrorDescription));
            }
            catch (Exception ex)
            {
                // An exception cancels the add too, showing the exception message instead of
                // ErrorDescription, and is registered with the exception handler.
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
        /// Only freezes and unfreezes the form, and the empty catch swallows any Freeze failure.
        /// The data source wrappers fetched before the try exist only to be released in the
        /// finally, in reverse order of acquisition.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            SAPbouiCOM.DataSource dataSource;
            SAPbouiCOM.UserDataSources udataSource;
            form = businessObjectInfo.CurrentForm;
            dataSource = form.DataSources;
            udataSource = dataSource.UserDataSources;
            try
            {
                form.Freeze(true);
            }
            catch
            {
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(udataSource);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// On success the form is deliberately left frozen and unreleased, because
        /// OnFormDataUpdateAfter reuses tempForm and tempUdo and then unfreezes and releases it. On
        /// a validation failure or an exception it is unfrozen and released here instead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = (IQualityPlan)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((API.Core.IUDOBean)tempUdo).ErrorDescription));
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// First writes the document kept by the before-update handler back onto tempForm. It then
        /// fetches CurrentForm separately to update the mode and flag.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            // A failure from LoadToForm is shown on the status bar and logged. It does not stop
            // the second step.
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases the reference that OnFormDataUpdateBefore kept alive, whether or not
                // LoadToForm succeeded.
                Memory.ReleaseComObject(tempForm);
            }

            form = businessObjectInfo.CurrentForm;
            // There is no catch block, so an exception from setting the mode or the data source
            // reaches the caller after the finally unfreezes and releases the form.
            try
            {
                form.Freeze(true);

                // Only a successful update switches to OK mode and sets the Load user data source
                // to "1".
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when no Load data source exists. The catch then adds it as a
                        // short number of size 5 and sets it, so the first successful update
                        // creates it and later ones reuse it.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);

                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The delete is vetoed with a translated message when CanDelete on the document built from
        /// the form returns false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo = (IQualityPlan)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    SAPbouiCOM.DataSource dataSource;
                    SAPbouiCOM.UserDataSources udataSource;

                    dataSource = form.DataSources;
                    udataSource = dataSource.UserDataSources;
                    try
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(udataSource);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or checking the document cancels the delete and is
                // logged.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Rebuilds the document from the loaded form and lets LoadToFormAfterLoad adjust the form.
        /// Errors go to the status bar and error log; no bubble event is set.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo = (IQualityPlan)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                // Any mode other than view mode, for example update mode, is reset to OK mode.
                // View mode is left as it is.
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
        /// Only forms whose FormTypeEx is DORBEFEN_QualityPlan are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
            => businessObjectInfo.FormTypeEx == "DORBEFEN_QualityPlan";
    }
}
