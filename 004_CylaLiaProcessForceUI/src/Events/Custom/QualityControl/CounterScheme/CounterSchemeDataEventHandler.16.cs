/*
 * Validates and prepares counter scheme records as the add, update, delete and load data events
 * run on forms of type "DORBEFEN_CtScheme". Each before-event handler builds a fresh counter
 * scheme document from the form's values and lets it check or adjust the form. A failure cancels
 * the action through SetBubbleEvent with a translated message. The matching after-event handler
 * then passes the action's success flag to that same document. The document, and for update and
 * delete also the form, live in the temporaryUdo and temporaryForm fields between the two calls,
 * so each after handler depends on its before handler having run first on the same form.
 */
using System;

using SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.CfL;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Repository;
using CylaLia.ProcessForce.API.Documents.General;
using CylaLia.ProcessForce.API.Documents.Common;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.EntityData.QualityControl;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
    [EnableEvent("DORBEFEN_CtScheme")]
    partial class CounterSchemeDataEventHandler : ApplicationDataEvent
    {

        /// <summary>
        /// The document goes into temporaryUdo so that OnFormDataAddAfter can report the outcome to
        /// it. When LoadToFormBeforeAdd returns false, the add is cancelled with the document's
        /// ErrorDescription as the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the form is read and rewritten. The finally block
                // unfreezes and releases the form on every path, since the after handler reads its
                // own form from businessObjectInfo.
                form.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", temporaryUdo.ErrorDescription));
            }
            catch (Exception e)
            {
                // An exception while building or checking the document also cancels the add, so a
                // record is never added without the check having completed.
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", e.Message));
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }
        /// <summary>
        /// Uses the document stored by OnFormDataAddBefore. Errors go only to the status bar
        /// because the add has already happened and can no longer be cancelled.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("UdoObjectAddError", e.Message);
            }
            finally
            {
                form.ReleaseComObject();
            }
        }

        /// <summary>
        /// On success the form is left frozen and unreleased; OnFormDataUpdateAfter unfreezes and
        /// releases it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in a field rather than a local because the matching
                // after-update handler unfreezes and releases it; it is released here only when
                // the update is cancelled.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);

                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    // On a failed check this handler undoes its own freeze and releases the form,
                    // because it is the one cancelling the update.
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", temporaryUdo.ErrorDescription));
                    temporaryForm.ReleaseComObject();
                }

            }
            catch (Exception e)
            {
                // Exceptions get the same cleanup as a failed check, plus logging.
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", e.Message));
                temporaryForm.ReleaseComObject();
            }
        }
        /// <summary>
        /// After AfterUpdate receives the success flag, the document's data is written back into
        /// the form with LoadToForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                // Sets the form's "Load" user data source to "1". Item throws when no source of
                // that name exists yet, which sends control to the catch below. There the source
                // is created as a short number of size 5 and then set. On a form's first update
                // the catch path runs; on a later update Item finds the source directly.
                try
                {
                    var d = temporaryForm.DataSources;
                    var uds = d.UserDataSources;
                    SAPbouiCOM.UserDataSource dsLoad;
                    try
                    {
                        dsLoad = uds.Item("Load");
                    }
                    catch
                    {
                        // These objects are released before rethrowing because the catch block
                        // below fetches its own DataSources and UserDataSources objects.
                        uds.ReleaseComObject();
                        d.ReleaseComObject();
                        throw;
                    }
                    try
                    {
                        dsLoad.ValueEx = "1";
                    }
                    finally
                    {
                        dsLoad.ReleaseComObject();
                        uds.ReleaseComObject();
                        d.ReleaseComObject();
                    }
                }
                catch
                {
                    var d = temporaryForm.DataSources;
                    var uds = d.UserDataSources;
                    try
                    {
                        var dsLoad = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            dsLoad.ValueEx = "1";
                        }
                        finally
                        {
                            dsLoad.ReleaseComObject();
                        }
                    }
                    finally
                    {
                        uds.ReleaseComObject();
                        d.ReleaseComObject();
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", e.Message);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore and releases the form it stored,
                // whether or not the update steps above threw.
                temporaryForm.Freeze(false);
                temporaryForm.ReleaseComObject();
            }
        }

        /// <summary>
        /// Both fields are set before the try block, so the finally block below and
        /// OnFormDataDeleteAfter can use temporaryForm. If CanDelete returns false, the delete is
        /// cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                if (!temporaryUdo.CanDelete()) SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", e.Message));
            }
            finally
            {
                temporaryForm.Freeze(false);
                // The form is released here only when either branch above has cancelled the
                // delete. Otherwise it stays held in temporaryForm for OnFormDataDeleteAfter to
                // release.
                if (!GetBubbleEvent())
                    temporaryForm.ReleaseComObject();
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", e.Message);
            }
            finally
            {
                // Releases the form kept by OnFormDataDeleteBefore, after the document has been
                // told whether the delete succeeded.
                temporaryForm.Freeze(false);
                temporaryForm.ReleaseComObject();
            }
        }

        /// <summary>
        /// Uses a local document rather than temporaryUdo, so loading a record leaves the field
        /// untouched. The document reads the loaded values and writes its post-load state back into
        /// the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                ICounterScheme tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception e)
            {
                // Errors are logged and shown to the user, but a load is not cancelled.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.ReleaseComObject();
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_CtScheme" are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
        }
    }
}
