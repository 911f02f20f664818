/*
 * Handles the data events of the defect form. Before an add, update or delete, it builds a defect
 * document from the form's contents and lets that document validate or prepare the form. After an
 * add, during a delete and after a load, it clears or refreshes the form. Each handler freezes the
 * form while it works and then passes each COM object it obtained to Memory.ReleaseComObject. The
 * update pair shares state: OnFormDataUpdateBefore stores the form and document in tempForm and
 * tempUdo, and OnFormDataUpdateAfter reads them, so the before event must run first.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [EnableEvent("DORBEFEN_Defect")]
    partial class DefectDataEventHandler : ApplicationDataEvent
    {
        public DefectDataEventHandler()
        {
        }

        [extreeme]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is fetched once so the finally block can unfreeze and release the same
                // reference whether validation passes, fails or throws.
                var tempform = businessObjectInfo.CurrentForm;
                try
                {
                    tempform.Freeze(true);
                    IDefect tempUdo;
                    // An empty code goes to the factory, and the document then takes its values
                    // from the form through LoadFromForm with true as the second argument.
                    tempUdo = (IDefect)UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                    ((UIUDOBean)tempUdo).LoadFromForm(tempform, true);
                    // When the document's pre-add step returns false, its ErrorDescription is
                    // inserted into the translated add-error message and SetBubbleEvent receives
                    // false; on true nothing is signalled.
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempform))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
                    
                }
                catch (Exception ex)
                {
                    // An exception from the factory, the casts or the document calls ends like a
                    // refused add, with the exception message in place of ErrorDescription, and is
                    // also registered with ExceptionHandler.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempform.Freeze(false);
                    Memory.ReleaseComObject(tempform);
                } }
            catch (Exception ex)
            {
                // Rethrows the caught exception unchanged, keeping its stack trace; the inner
                // catch absorbs errors from the inner try, so this one sees only those from
                // CurrentForm or the finally block.
                throw;
            }
        }

        [extreeme]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After an add, the user data sources DfGrCodDs, DfGrNamDs, DfGrRmkDs and DfUseDs
                // are emptied so they hold no values carried over from the added record.
                var form = businessObjectInfo.CurrentForm;
                var ds = form.DataSources;
                var uds = ds.UserDataSources;
                // Each COM wrapper is kept in its own variable so it can be released separately,
                // in reverse order of acquisition: the items first, then the collections, then the
                // form.
                var uiDfGrCod = uds.Item("DfGrCodDs");
                var uiDfGrNam = uds.Item("DfGrNamDs");
                var uiDfGrRmk = uds.Item("DfGrRmkDs");
                var uiDfUse = uds.Item("DfUseDs");

                try
                {
                    form.Freeze(true);
                    uiDfGrCod.ValueEx = "";
                    uiDfGrNam.ValueEx = "";
                    uiDfGrRmk.ValueEx = "";
                    uiDfUse.ValueEx = "";
                } finally {

                    form.Freeze(false);
                    Memory.ReleaseComObject(uiDfUse);
                    Memory.ReleaseComObject(uiDfGrRmk);
                    Memory.ReleaseComObject(uiDfGrNam);
                    Memory.ReleaseComObject(uiDfGrCod);
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(form);
                }
            } catch (Exception ex)
            {
                throw;
            }
        }

        [extreeme]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document go into the fields tempForm and tempUdo rather than
                // locals, because OnFormDataUpdateAfter reuses both to write the document back to
                // the form.
                try {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = (IDefect)UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                    // On a refused update the form is released here; on success it stays held for
                    // OnFormDataUpdateAfter, whose finally block releases it.
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                        Memory.ReleaseComObject(tempForm);
                    }
                }
                catch (Exception ex)
                {
                    // An exception is reported like a refused update, with the exception message
                    // as the detail, and the stored form is released.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    Memory.ReleaseComObject(tempForm);
                }

            } catch (Exception ex)
            {
                throw;
            }
        }

        [extreeme]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // LoadToForm writes the document kept since OnFormDataUpdateBefore back into the
                // stored form, and the form is unfrozen on both the success and the error path.
                try {
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                    tempForm.Freeze(false);
               
                } catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // Errors here are shown on the status bar and registered, and no
                    // SetBubbleEvent call is made.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // This finally block releases the form that OnFormDataUpdateBefore stored.
                    Memory.ReleaseComObject(tempForm);
                }

            } catch (Exception ex)
            {
                throw;
            }
        }

        [extreeme]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The document loaded from the form decides through CanDelete whether the
                    // record may be removed.
                    IDefect tempUdo = (IDefect)UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                    ((UIUDOBean)tempUdo).LoadFromForm(form, true);

                    // On false, the delete is refused with a translated message and the method
                    // returns at once, leaving the user data sources untouched; the outer finally
                    // still unfreezes and releases the form.
                    if (!((IUDOBean)tempUdo).CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                        return;
                    }

                    // Only once deletion is allowed are the same four user data sources cleared as
                    // after an add; they are released here, and the form is left to the outer
                    // finally.
                    var ds = form.DataSources;
                    var uds = ds.UserDataSources;
                    var uiDfGrCod = uds.Item("DfGrCodDs");
                    var uiDfGrNam = uds.Item("DfGrNamDs");
                    var uiDfGrRmk = uds.Item("DfGrRmkDs");
                    var uiDfUse = uds.Item("DfUseDs");

                    try
                    {
                        uiDfGrCod.ValueEx = "";
                        uiDfGrNam.ValueEx = "";
                        uiDfGrRmk.ValueEx = "";
                        uiDfUse.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(uiDfUse);
                        Memory.ReleaseComObject(uiDfGrRmk);
                        Memory.ReleaseComObject(uiDfGrNam);
                        Memory.ReleaseComObject(uiDfGrCod);
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including one while clearing the data sources, refuses the
                    // delete with the exception message and is registered.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            } catch (Exception ex)
            {
                throw;
            }
        }

        [extreeme]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // After a record is loaded, the document is built from the form and
                    // LoadToFormAfterLoad lets it fill or adjust the form.
                    form.Freeze(true);
                    IDefect tempUdo;
                    tempUdo = (IDefect)UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                    ((UIUDOBean)tempUdo).LoadFromForm(form, true);
                    ((UIUDOBean)tempUdo).LoadToFormAfterLoad(form);
                    // Any mode other than view is set to OK mode, so a form that
                    // LoadToFormAfterLoad left in update mode, for example, is shown as unchanged;
                    // a form in view mode keeps its mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are shown on the status bar and registered, and no
                    // SetBubbleEvent call is made.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            } catch (Exception ex)
            {
                throw;
            }
        }

        [extreeme]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try {
                // Returns true only when FormTypeEx exactly equals "DORBEFEN_Defect", the same
                // string given to EnableEvent on the class; the comparison is ordinal and
                // case-sensitive.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
            } catch (Exception ex)
            {
                throw;
            }
        }
    }
}
