/*
 * Handles the add, update, delete and load data events of the test protocol template form by
 * building a template document through UdoFactoryClass, filling it from the form and letting the
 * document check or refresh the form. Failures in before-events call SetBubbleEvent with false and
 * a translated message, which in the SAP Business One event model cancels the action, and are
 * registered with ExceptionHandler. An update spans two calls: OnFormDataUpdateBefore stores the
 * form and document in the tempForm and tempUdo fields, and OnFormDataUpdateAfter reads them back,
 * so the before call must come first. After an add, and before a permitted delete, the TemGrNmDs
 * and TemUseDs user data sources are cleared. Most handlers freeze the form while working and
 * release the COM objects they take from it in finally blocks.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.Alarms;
using CylaLia.ProcessForce.API.Documents.Alarms.Reaction;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.Core;
using CylaLia.ProcessForce.Common.UiTools;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    internal partial class TestProtocolTemplateDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Fills a fresh template document from the form and asks it to prepare the form for
        /// adding; a false result cancels the add with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestProtocolTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                    (udo as UIUDOBean).LoadFromForm(form, true);

                    // LoadFromForm must run first so the document checks the values the user
                    // entered, not an empty document.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", (udo as IUDOBean).ErrorDescription));
                }
                catch (Exception ex)
                {
                    // The bubble flag is set before the error is registered, so the add is
                    // cancelled even if RegisterError itself throws.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Runs whether the add was cancelled or not, so the form never stays frozen
                    // and the form reference is released.
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }



            }
            catch (Exception)
            {
                // Rethrows unchanged; anything thrown outside the inner try, such as reading
                // CurrentForm, reaches the caller.
                throw;
            }
        }

        /// <summary>
        /// After a successful add, clears the two user data sources so the next new record starts
        /// empty.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                DataSource ds = form.DataSources;
                UserDataSources userDataSources = ds.UserDataSources;
                // These Item lookups are outside the inner try, so a missing data source throws to
                // the caller before the form is frozen.
                UserDataSource TemGrNm = userDataSources.Item("TemGrNmDs");
                UserDataSource TemUse = userDataSources.Item("TemUseDs");
                try
                {
                    form.Freeze(true);
                    // Errors while clearing are swallowed; the finally block still unfreezes and
                    // releases.
                    TemGrNm.ValueEx = "";
                    TemUse.ValueEx = "";
                }
                catch
                {
                }
                finally
                {
                    form.Freeze(false);
                    // Releases in reverse order of acquisition, ending with the form.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemUse);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemGrNm);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add, the form and document are kept in fields rather than locals because
        /// OnFormDataUpdateAfter reuses both; this method does not release tempForm.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update with the document's ErrorDescription, as in
                // the add handler.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo as IUDOBean).ErrorDescription));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Reloads tempUdo into tempForm, then, if the update succeeded, puts the current form into
        /// OK mode and sets the Load flag.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Freeze(false) is called on both the success and the error path so tempForm
                    // is left unfrozen either way.
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }

                // Released only after LoadToForm, since tempForm is still needed until then.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);

                Form form = businessObjectInfo.CurrentForm;
                try
                {

                    form.Freeze(true);

                    // Skipped when the update failed, leaving the form's mode unchanged.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                        try
                        {
                            // Item throws when no Load data source exists yet; the catch then adds
                            // it as a short number of length 5 and sets it. On the first
                            // successful update the catch path runs, and on later ones the direct
                            // assignment succeeds.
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
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Fills a template document from the form and asks CanDelete; when deletion is refused the
        /// event is cancelled with a translated message and nothing is cleared.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestProtocolTemplate entity = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                    (entity as UIUDOBean).LoadFromForm(form, true);

                    // CanDelete only sees the values loaded from the form just above.
                    bool canDelete = ((IUDOBean)entity).CanDelete();
                    if (!canDelete)
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        // When deletion is allowed, the same two user data sources are cleared
                        // before the delete goes ahead.
                        DataSource ds = form.DataSources;
                        UserDataSources userDataSources = ds.UserDataSources;
                        UserDataSource TemGrNm = userDataSources.Item("TemGrNmDs");
                        UserDataSource TemUse = userDataSources.Item("TemUseDs");
                        try
                        {
                            TemGrNm.ValueEx = "";
                            TemUse.ValueEx = "";
                        }
                        catch
                        { }
                        finally
                        {
                            // The form is not released here; the outer finally releases it after
                            // unfreezing.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemUse);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemGrNm);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                        }

                    }
                }
                catch (Exception e)
                {
                    // Any exception, including one from CanDelete, cancels the delete.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Refreshes the form from the loaded record through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // This local tempUdo hides the field of the same name, so loading does not
                    // disturb the document kept for a pending update.
                    ITestProtocolTemplate tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                    // A form in view mode stays in view mode; any other mode, such as find mode
                    // after a search, becomes OK mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception exc)
                {
                    // Load errors cannot cancel the event here, so they are shown on the status
                    // bar and registered instead.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Only business object events from forms of type DORBEFEN_TestTempl are handled; all other
        /// forms are skipped.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is exact and case-sensitive, so only the form type
                // DORBEFEN_TestTempl is handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_TestTempl";
            }
            catch
            {
                throw;
            }
        }
    }
}
