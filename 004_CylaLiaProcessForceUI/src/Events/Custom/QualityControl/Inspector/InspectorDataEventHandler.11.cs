/*
 * Handles the add, update, delete and load data events of forms whose type is DORBEFEN_Inspector,
 * each through an Inspector document that UdoFactoryClass creates for object type DORBEFEN_OINS.
 * Each handler copies the form into the document with LoadFromForm, then lets the document check
 * the record or write values back to the form. When a before-event fails, the handler cancels the
 * SAP Business One event with SetBubbleEvent(false, ...) and a translated message. The update pair
 * shares state: OnFormDataUpdateBefore stores the form and document in the tempForm and tempUdo
 * fields, and OnFormDataUpdateAfter reuses them, so it depends on the before event having run
 * first.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.ObjectTypes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    [EnableEvent("DORBEFEN_Inspector")]
    internal partial class InspectorDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a new document from the form and asks LoadToFormBeforeAdd to prepare or check it.
        /// A false result cancels the add with the document's ErrorDescription in the translated
        /// add-error text, and any exception cancels it with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
           Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing suspends redraw while the document reads and writes the form. The
                // finally block unfreezes the form and releases its COM reference on both the
                // success and failure paths.
                tempForm.Freeze(true);
                API.Documents.QualityControl.Inspector.IInspector tempUdo = (API.Documents.QualityControl.Inspector.IInspector)UdoFactoryClass.CreateDocument("",ObjectTypes.DORBEFEN_OINS);
                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                if (!((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((API.Core.IUDOBean)tempUdo).ErrorDescription));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }            
        }

        /// <summary>
        /// After an add, the seven user data sources are reset to empty strings so their values do
        /// not carry over to the next entry. Errors here are shown on the status bar and logged,
        /// without cancelling the event.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            DataSource formDataSources = currentForm.DataSources;
            UserDataSources formUDSs = formDataSources.UserDataSources;            
            try
            {
                formUDSs.Item("InEmpFrDs").ValueEx = "";
                formUDSs.Item("InEmpScDs").ValueEx = "";
                formUDSs.Item("InEmpLsDs").ValueEx = "";
                formUDSs.Item("InGrCodDs").ValueEx = "";
                formUDSs.Item("InGrNamDs").ValueEx = "";
                formUDSs.Item("InGrRmkDs").ValueEx = "";
                formUDSs.Item("InWhsCdDs").ValueEx = "";                
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Released in reverse order of acquisition: the user data sources, then the data
                // source collection, then the form.
                Memory.ReleaseComObject(formUDSs);
                Memory.ReleaseComObject(formDataSources);
                Memory.ReleaseComObject(currentForm);
            }


        }

        /// <summary>
        /// Unlike add and delete, this handler puts the form and document into shared fields and
        /// does not release the form here, because OnFormDataUpdateAfter needs both afterwards. A
        /// false from LoadToFormBeforeUpdate cancels the update with ErrorDescription.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
               tempForm = businessObjectInfo.CurrentForm;
               tempUdo = (API.Documents.QualityControl.Inspector.IInspector)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OINS);
                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((API.Core.IUDOBean)tempUdo).ErrorDescription));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
        }

        /// <summary>
        /// Writes the document prepared in OnFormDataUpdateBefore back into the stored form with
        /// LoadToForm. The form is unfrozen on both the success path and the error path.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// A delete goes ahead only when CanDelete returns true on a document loaded from the form.
        /// Otherwise the event is cancelled with the cannot-be-deleted message. The early return
        /// still runs the outer finally, so the form is unfrozen and released.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
           Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                API.Documents.QualityControl.Inspector.IInspector tempUdo = (API.Documents.QualityControl.Inspector.IInspector)UdoFactoryClass.CreateDocument("",ObjectTypes.DORBEFEN_OINS);
                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((API.Core.IUDOBean)tempUdo).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                // The seven user data sources are cleared inside their own try with an empty
                // catch, so a failure here neither cancels the delete nor gets reported.
                DataSource formDataSources = tempForm.DataSources;
                UserDataSources formUDSs = formDataSources.UserDataSources;
                try
                {
                    formUDSs.Item("InEmpFrDs").ValueEx = "";
                    formUDSs.Item("InEmpScDs").ValueEx = "";
                    formUDSs.Item("InEmpLsDs").ValueEx = "";
                    formUDSs.Item("InGrCodDs").ValueEx = "";
                    formUDSs.Item("InGrNamDs").ValueEx = "";
                    formUDSs.Item("InGrRmkDs").ValueEx = "";
                    formUDSs.Item("InWhsCdDs").ValueEx = "";                    
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(formUDSs);
                    Memory.ReleaseComObject(formDataSources);
                }

            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a record loads, the document reads the form and LoadToFormAfterLoad writes values
        /// back into it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                API.Documents.QualityControl.Inspector.IInspector tempUdo = (API.Documents.QualityControl.Inspector.IInspector)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OINS);
                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                ((API.Core.UIUDOBean)tempUdo).LoadToFormAfterLoad(tempForm);
                // Sets the form back to OK mode after those writes, unless it is in view mode,
                // which is kept.
                if(tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Limits these handlers to business object events whose form type is exactly
        /// DORBEFEN_Inspector, using a case-sensitive comparison.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector";
        }
    }
}
