/*
 * Keeps the business-object events of the DORBEFEN_TempCheck form in step with a template
 * checkpoint document built by UdoFactoryClass. Each Add, Update and Delete "before" handler
 * stores the current form and a new document in TemporaryForm and TemporaryUdo, freezes the form
 * and fills the document from it. The matching "after" handler reuses those two members, so it
 * relies on its "before" handler having run first for the same action. A failure in a "before"
 * handler calls SetBubbleEvent(false, message), which cancels the action. After a load, the
 * document is built in locals instead, and the form's controls are refreshed.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.Core;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.MasterData.Template;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    internal partial class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler()
            : base()
        {
        }
        /// <summary>
        /// Runs before a new entry is added. The document is read from the frozen form with the
        /// second argument true, then written back by LoadToFormBeforeAdd so its values go into the
        /// add, and SetControls is called with false. On success the form stays frozen and held in
        /// TemporaryForm until OnFormDataAddAfter unfreezes and releases it.
        /// </summary>
        [LogMethod]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ppTemplateCheckpoint);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);

                    TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
                }
                catch(Exception ex)
                {
                    // On failure the form is unfrozen and released here, and SetBubbleEvent(false,
                    // ...) cancels the add with the exception text as the message.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }

            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace, so anything escaping the
                // inner handling reaches the caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// Passes ActionSuccess to AfterAdd so the document can react to whether the add went
        /// through. Errors here are registered and displayed rather than bubbled. The finally ends
        /// the freeze begun in OnFormDataAddBefore and releases the shared form.
        /// </summary>
        [LogMethod]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                try
                {

                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }


            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Mirrors OnFormDataAddBefore for updates, using LoadToFormBeforeUpdate. SetControls is
        /// not called, and on success the form stays frozen for OnFormDataUpdateAfter.
        /// </summary>
        [LogMethod]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ppTemplateCheckpoint);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Hands ActionSuccess to AfterUpdate, then reloads the document into the form so the
        /// screen shows the stored values. It also sets the form's "Load" user data source to "1".
        /// </summary>
        [LogMethod]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                try
                {

                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                    
                    DataSource DBDataSource = TemporaryForm.DataSources;
                    UserDataSources userDataSources = DBDataSource.UserDataSources;
                    try
                    {
                        // Item throws when no "Load" source exists yet, so the catch below creates
                        // it as a short number of size 5 and sets the same value. Either way the
                        // source ends up holding "1".
                        UserDataSource userDataSource = userDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                        UserDataSource userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    finally
                    {
                        // Each COM wrapper taken from the form is released in a finally, so none
                        // is left held when setting the value fails.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DBDataSource);
                    }
                    
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Ends the freeze begun in OnFormDataUpdateBefore, on success or failure.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }


            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Runs before deletion. The document is loaded from the form without the second argument,
        /// and CanDelete decides whether the delete may go on. If it returns false, the delete is
        /// cancelled with a translated message that includes the entry's Code.
        /// </summary>
        [LogMethod]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                

                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ppTemplateCheckpoint);

                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (Exception ex)
                {
                    cancelled = true;
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unlike the add and update paths, the freeze is lifted here whether or not
                    // the delete goes ahead.
                    TemporaryForm.Freeze(false);
                    // The form is released only when the delete is cancelled; otherwise
                    // TemporaryForm stays valid for OnFormDataDeleteAfter to release.
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Passes ActionSuccess to AfterDelete and then releases the form kept by
        /// OnFormDataDeleteBefore. Freeze(false) runs again even though the "before" handler
        /// already unfroze the form.
        /// </summary>
        [LogMethod]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                try
                {

                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);

                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }


            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Has no "before" partner: the form and document are locals, so TemporaryForm and
        /// TemporaryUdo are left untouched. The loaded data goes into the document and back to the
        /// form through LoadToFormAfterLoad.
        /// </summary>
        [LogMethod]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                

                SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
                ITemplateCheckpoint Udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ppTemplateCheckpoint);
                try
                {
                    Form.Freeze(true);
                    (Udo as UIUDOBean).LoadFromForm(Form);
                    (Udo as UIUDOBean).LoadToFormAfterLoad(Form);

                    // Any mode other than view, such as add or update, is reset to OK after
                    // loading; view mode is left untouched.
                    if (Form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        Form.Mode = BoFormMode.fm_OK_MODE;
                    }

                    // Called with the freshly loaded document, the same way the add path calls it.
                    TemplateCheckpointForm.SetControls(Form, Udo, false);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    Form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Filters events for this handler. The == comparison is exact and case-sensitive, so only
        /// forms whose FormTypeEx is exactly "DORBEFEN_TempCheck" are handled.
        /// </summary>
        [LogMethod]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
