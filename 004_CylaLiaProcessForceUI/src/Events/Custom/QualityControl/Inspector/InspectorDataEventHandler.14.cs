/*
 * Checks and refreshes forms whose type is "DORBEFEN_Inspector" as the client adds, updates,
 * deletes or loads their data. Before add, update and delete, the handlers build an inspector
 * object from the form and cancel the action with a translated message when the object refuses it.
 * After add and before delete, seven user data sources are emptied; after load and after update,
 * the object's state is written back into the form. An update spans two calls:
 * OnFormDataUpdateBefore stores the form and object in tempForm and tempUdo, and
 * OnFormDataUpdateAfter uses and then releases them.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Documents.QualityControl.Inspector;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    [EnableEvent("DORBEFEN_Inspector")]
    partial class InspectorDataEventHandler : ApplicationDataEvent
    {
        public InspectorDataEventHandler() : base() { }
        /// <summary>
        /// The form is frozen while the object is read from it and LoadToFormBeforeAdd is applied.
        /// A false result cancels the add through SetBubbleEvent, and the message carries the
        /// object's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Each event builds a new object of type DORBEFEN_OQCI, so no state is carried
                    // between events except through the update fields.
                    IInspector udo = (IInspector)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCI);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                            ((IUDOBean)udo).ErrorDescription));
                }
                catch (Exception ex)
                {
                    // Any exception also cancels the add, so a record is not added when the check
                    // fails partway.
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Unfreezing in finally means the form does not stay frozen when loading
                    // throws. The form is not used after this point, so it is released here.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex) { throw; }
        }
        /// <summary>
        /// After a successful add, the seven user data sources named below are set to an empty
        /// string.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                Form form = businessObjectInfo.CurrentForm;
                DataSource dataSource = form.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;
                try
                {
                    userDataSources.Item("InEmpFrDs").ValueEx = "";
                    userDataSources.Item("InEmpScDs").ValueEx = "";
                    userDataSources.Item("InEmpLsDs").ValueEx = "";
                    userDataSources.Item("InGrCodDs").ValueEx = "";
                    userDataSources.Item("InGrNamDs").ValueEx = "";
                    userDataSources.Item("InGrRmkDs").ValueEx = "";
                    userDataSources.Item("InWhsCdDs").ValueEx = "";
                }
                catch (Exception ex)
                {
                    // Errors here only show a status-bar message and are registered; the event is
                    // not cancelled, because the add has already happened.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The data source objects are released before the form they were obtained
                    // from.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex) { throw; }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and business object are kept in fields so that OnFormDataUpdateAfter
                // can write back to the same form with the object that was checked here. Because
                // of this, the form is released in this method only when the update is cancelled.
                tempForm = businessObjectInfo.CurrentForm;
                // The object is created and loaded from the form in the same way as in the add
                // path. LoadToFormBeforeUpdate decides whether the update may go ahead.
                tempUdo = (IInspector)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCI);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        ((IUDOBean)tempUdo).ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                // An exception cancels the update. The stored form is released and cleared if it
                // was already taken, so OnFormDataUpdateAfter cannot reuse a stale reference.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }
        /// <summary>
        /// This handler depends on tempForm and tempUdo having been set by OnFormDataUpdateBefore
        /// for the same update. It writes the checked object back into the form with LoadToForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.Freeze(true);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // The Freeze(false) inside the try is skipped when LoadToForm throws, so the form
                // is unfrozen again here.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releasing and nulling tempForm in finally leaves no form reference behind once
                // the update is finished.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// CanDelete on the object loaded from the form decides whether the delete proceeds. A
        /// false result cancels it with a translated message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IInspector udo = (IInspector)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCI);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!((IUDOBean)udo).CanDelete())
                    {
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        DataSource dataSource = form.DataSources;
                        UserDataSources userDataSources = dataSource.UserDataSources;
                        // Exceptions while emptying these sources are swallowed by the empty
                        // catch, so they never cancel a delete that CanDelete allowed.
                        try
                        {

                            userDataSources.Item("InEmpFrDs").ValueEx = "";
                            userDataSources.Item("InEmpScDs").ValueEx = "";
                            userDataSources.Item("InEmpLsDs").ValueEx = "";
                            userDataSources.Item("InGrCodDs").ValueEx = "";
                            userDataSources.Item("InGrNamDs").ValueEx = "";
                            userDataSources.Item("InGrRmkDs").ValueEx = "";
                            userDataSources.Item("InWhsCdDs").ValueEx = "";
                        }
                        catch { }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Other failures, such as building or loading the object, cancel the delete
                    // and are registered.
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex) { throw; }
        }
        /// <summary>
        /// After a record is loaded, the object reads the form and then writes its derived values
        /// back with LoadToFormAfterLoad. The mode is then set to OK so the freshly loaded form
        /// counts as unchanged, while a form in view mode keeps that mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IInspector udo = (IInspector)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCI);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are shown and registered without any cancel, since the load has
                    // already finished.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex) { throw; }
        }
        /// <summary>
        /// This filter selects the forms these handlers serve. An event whose FormTypeEx is
        /// "DORBEFEN_Inspector" returns true; any other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector";
            }
            catch (Exception ex) { throw; }
        }
    }
}
