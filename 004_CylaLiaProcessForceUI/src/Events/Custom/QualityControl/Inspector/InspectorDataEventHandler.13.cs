/*
 * Handles form data events for forms of type "DORBEFEN_Inspector". Before add, update and delete,
 * it builds an IInspector document from UdoFactoryClass and fills it from the form. If the
 * document's checks fail, it cancels the event through SetBubbleEvent(false) with a translated
 * message. After an add, and before a delete that passes CanDelete, seven user data sources are
 * set to empty strings; after a load, the document writes back to the form and the form mode is
 * set. Update spans two calls: the before handler leaves the form and document in tempForm and
 * tempUdo, and the after handler reuses them, so it relies on the before handler having run and
 * succeeded.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.Inspector;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Constants;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    [EnableEvent("DORBEFEN_Inspector"), Log]
    internal partial class InspectorDataEventHandler : ApplicationDataEvent
    {
        public InspectorDataEventHandler() { }
        /// <summary>
        /// Runs before a new record is added. The document is filled from the form, and the result
        /// of LoadToFormBeforeAdd decides whether the add goes on. The form stays frozen until the
        /// finally block unfreezes and releases it, on both the success and error paths.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form businessForm = null;
            businessForm = businessObjectInfo.CurrentForm;
            try
            {
                {
                    businessForm.Freeze(true);
                    IInspector businessDocument = (IInspector)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OInspector);
                    ((API.Core.UIUDOBean)businessDocument).LoadFromForm(businessForm, true);
                    // A false return cancels the add and puts the document's own ErrorDescription
                    // into the translated add-error text.
                    if (((API.Core.UIUDOBean)businessDocument).LoadToFormBeforeAdd(businessForm) == false)
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((API.Core.IUDOBean)businessDocument).ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add, carrying the exception text, and is then
                // registered with ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            { businessForm.Freeze(false); Memory.ReleaseComObject(businessForm); }
        }

        /// <summary>
        /// Runs once the record has been added and only writes empty strings into the seven user
        /// data sources; it neither freezes the form nor builds a document.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form businessForm = null;
            SAPbouiCOM.DataSource dataSource = null;
            SAPbouiCOM.UserDataSources userDataSources = null;
            businessForm = businessObjectInfo.CurrentForm;
            dataSource = businessForm.DataSources;
            userDataSources = dataSource.UserDataSources;
            try
            {
                {
                    userDataSources.Item("InEmpFrDs").ValueEx = "";
                    userDataSources.Item("InEmpScDs").ValueEx = "";
                    userDataSources.Item("InEmpLsDs").ValueEx = "";
                    userDataSources.Item("InGrCodDs").ValueEx = "";
                    userDataSources.Item("InGrNamDs").ValueEx = "";
                    userDataSources.Item("InGrRmkDs").ValueEx = "";
                    userDataSources.Item("InWhsCdDs").ValueEx = "";
                }
            }
            catch (System.Exception ex)
            {
                // No event is cancelled here, because the add has already happened; the failure is
                // only shown on the status bar and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The COM objects are released in the reverse order they were fetched: the user
                // data sources, then their DataSources parent, then the form.
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource); Memory.ReleaseComObject(businessForm);
            }
        }

        /// <summary>
        /// First half of the update pair. On success, tempForm and tempUdo stay set for
        /// OnFormDataUpdateAfter. On any failure, the form is released and tempForm is set to null,
        /// while tempUdo keeps the document that was created.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IInspector)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OInspector);
                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                // A false return from LoadToFormBeforeUpdate cancels the update and shows the
                // document's ErrorDescription in the translated update-error text.
                if (((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((API.Core.IUDOBean)tempUdo).ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The form is released only when it was assigned, so the catch does not release a
                // null reference.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Second half of the update pair: LoadToForm writes the document held in tempUdo back onto
        /// tempForm while the form is frozen, so the form redraws once at the end.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.Freeze(true);
                ((API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                // The form is unfrozen and released on both the success and error paths because
                // this method has no finally block.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Runs before a delete. The document's CanDelete result decides whether the delete goes
        /// on; when it passes, the seven user data sources are cleared. Any error while clearing is
        /// swallowed by the empty catch, so it cannot stop the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form businessForm = null;
            SAPbouiCOM.DataSource dataSource = null;
            SAPbouiCOM.UserDataSources userDataSources = null;
            businessForm = businessObjectInfo.CurrentForm;
            try
            {
                {
                    businessForm.Freeze(true);
                    IInspector businessDocument = (IInspector)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OInspector);
                    ((API.Core.UIUDOBean)businessDocument).LoadFromForm(businessForm, true);
                    // A false result cancels the delete with a fixed translated message that
                    // carries no error detail, and no fields are cleared.
                    if (((API.Core.IUDOBean)businessDocument).CanDelete() == false)
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    else
                    {
                        // The data sources are fetched only on this branch, so the inner finally
                        // releases them here and the outer finally handles only the form.
                        dataSource = businessForm.DataSources;
                        userDataSources = dataSource.UserDataSources;
                        try
                        {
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
                            catch
                            { }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSource); 
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors from building or checking the document cancel the delete and are
                // registered.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                businessForm.Freeze(false); Memory.ReleaseComObject(businessForm);
            }
        }
        /// <summary>
        /// Runs after a record loads: the document is filled from the form, and LoadToFormAfterLoad
        /// writes its result back while the form is frozen.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form businessForm = null;
            businessForm = businessObjectInfo.CurrentForm;
            try
            {
                {
                    businessForm.Freeze(true);
                    IInspector businessDocument = (IInspector)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OInspector);
                    ((API.Core.UIUDOBean)businessDocument).LoadFromForm(businessForm, true);
                    ((API.Core.UIUDOBean)businessDocument).LoadToFormAfterLoad(businessForm);
                    // A form in view mode stays in view mode; any other mode becomes OK mode, so
                    // the freshly loaded values do not appear as pending edits.
                    if (businessForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        businessForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // A load error is only reported on the status bar and registered; there is no
                // bubble flag to set here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                businessForm.Freeze(false); Memory.ReleaseComObject(businessForm);
            }
        }

        /// <summary>
        /// Filters events for this handler: it returns true only when FormTypeEx exactly equals
        /// "DORBEFEN_Inspector", the same string given to EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector";
        }
    }
}
