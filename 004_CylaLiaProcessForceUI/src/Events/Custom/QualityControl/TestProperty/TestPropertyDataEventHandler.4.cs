/*
 * Handles the data events of the "DORBEFEN_TestPrp" form by routing each add, update, delete and
 * load through a test-property object that is created by UdoFactoryClass and filled from the form
 * with LoadFromForm. The before-add, before-update and before-delete handlers let that object
 * validate the data, and cancel the event with SetBubbleEvent(false, ...) and a translated message
 * when it refuses or throws. After an add, and before a delete is allowed, four user data sources
 * are emptied. Update is split across two calls that share the tempForm and tempUdo fields, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. HandleEvent limits all of this to
 * the one form type.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.OtherDocuments.DocumentSetting;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BusinessPartners.OtherBusinessPartnerSetting;
using CylaLia.ProcessForce.UI.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    partial class TestPropertyDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Registered for form type "DORBEFEN_TestPrp"; HandleEvent filters on the same string, so
        /// both must change together.
        /// </summary>
        public TestPropertyDataEventHandler() { }

        /// <summary>
        /// A new test-property object is filled from the form, and then LoadToFormBeforeAdd decides
        /// whether the add may go ahead. A false result cancels the add and shows the object's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The empty first argument and the test-property object type are passed to
                    // CreateDocument as they stand. If it returns a different type, the direct
                    // cast throws InvalidCastException, and the catch below turns that into a
                    // cancelled add.
                    ITestProperty udo = (ITestProperty) UdoFactoryClass.CreateDocument("", ObjectTypes.ObjTestProperty);
                    ((UIUDOBean)udo).LoadFromForm(form, true);
                    if (((UIUDOBean) udo).LoadToFormBeforeAdd(form) == false)
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)udo).ErrorDescription));
                }
                catch (Exception e)
                {
                    // An exception cancels the add in the same way as a validation failure, and it
                    // is also registered with ExceptionHandler using the same message.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // This runs on success, on a refused add and on an exception, so the form is
                    // never left frozen. The form is released here and is not used after this
                    // point.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a successful add, the four user data sources named by the ids below are set to
        /// empty strings. The form is frozen while they are written.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            DataSource ds;
            UserDataSources uds;
            UserDataSource uds_TsGrCod, uds_TsGrNam, uds_TsGrRmk, uds_TsPrUse;
            try
            {
                form = businessObjectInfo.CurrentForm;
                ds = form.DataSources;
                uds = ds.UserDataSources;
                // The lookups happen before the freeze. An unknown id throws here, outside the
                // inner try, and the outer catch rethrows it unchanged.
                uds_TsGrCod = uds.Item("TsGrCodDs");
                uds_TsGrNam = uds.Item("TsGrNamDs");
                uds_TsGrRmk = uds.Item("TsGrRmkDs");
                uds_TsPrUse = uds.Item("TsPrUseDs");
                try
                {
                    form.Freeze(true);
                    uds_TsGrCod.ValueEx = "";
                    uds_TsGrNam.ValueEx = "";
                    uds_TsGrRmk.ValueEx = "";
                    uds_TsPrUse.ValueEx = "";
                }
                finally
                {
                    form.Freeze(false);
                    // COM objects are released in the reverse order they were obtained: the single
                    // data sources first, then the collections and the form that produced them.
                    Memory.ReleaseComObject(uds_TsPrUse);
                    Memory.ReleaseComObject(uds_TsGrRmk);
                    Memory.ReleaseComObject(uds_TsGrNam);
                    Memory.ReleaseComObject(uds_TsGrCod);
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The form and the validated object are kept in the tempForm and tempUdo fields, so that
        /// OnFormDataUpdateAfter can write the object back without reading the form again.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // The form stays frozen after this handler returns when validation passes, and
                // OnFormDataUpdateAfter unfreezes it; a cancelled update unfreezes it here.
                tempForm.Freeze(true);
                tempUdo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.ObjTestProperty);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                // A false result cancels the update, using the error text from tempUdo.
                if (((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    tempForm.Freeze(false);
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // The form is unfrozen only when tempForm is not null. The exception then cancels
                // the update like a validation failure.
                if (tempForm != null)
                    tempForm.Freeze(false);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// This depends on tempUdo and tempForm set by OnFormDataUpdateBefore; LoadToForm writes
        /// the object back to the form, and then the freeze from that earlier handler is lifted.
        /// Errors here go to the status bar rather than through SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // The form is also unfrozen on failure, so an exception from LoadToForm does not
                // leave it frozen.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// CanDelete on the object filled from the form decides whether the delete may proceed. A
        /// refusal cancels it with a message that has no argument, while approval empties the four
        /// user data sources before the delete continues.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            DataSource ds;
            UserDataSources uds;
            UserDataSource uds_TsGrCod, uds_TsGrNam, uds_TsGrRmk, uds_TsPrUse;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestProperty udo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.ObjTestProperty);
                    ((UIUDOBean)udo).LoadFromForm(form, true);
                    if (((IUDOBean)udo).CanDelete() == false)
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        // These are obtained only on the approved path and released in the inner
                        // finally. The form itself is released in the outer finally.
                        ds = form.DataSources;
                        uds = ds.UserDataSources;
                        uds_TsGrCod = uds.Item("TsGrCodDs");
                        uds_TsGrNam = uds.Item("TsGrNamDs");
                        uds_TsGrRmk = uds.Item("TsGrRmkDs");
                        uds_TsPrUse = uds.Item("TsPrUseDs");
                        try
                        {
                            uds_TsGrCod.ValueEx = "";
                            uds_TsGrNam.ValueEx = "";
                            uds_TsGrRmk.ValueEx = "";
                            uds_TsPrUse.ValueEx = "";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(uds_TsPrUse);
                            Memory.ReleaseComObject(uds_TsGrRmk);
                            Memory.ReleaseComObject(uds_TsGrNam);
                            Memory.ReleaseComObject(uds_TsGrCod);
                            Memory.ReleaseComObject(uds);
                            Memory.ReleaseComObject(ds);
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception during the check or the clearing cancels the delete and is
                    // registered.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the object is filled from the form, and LoadToFormAfterLoad writes
        /// its results back. The mode is then set to OK so the record shows as unchanged, but view
        /// mode is left as it is.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestProperty udo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.ObjTestProperty);
                    ((UIUDOBean)udo).LoadFromForm(form, true);
                    ((UIUDOBean)udo).LoadToFormAfterLoad(form);
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // A load error is only shown on the status bar and registered, because this
                    // handler has no event to cancel.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// HandleEvent returns true only for an exact, case-sensitive match of FormTypeEx with the
        /// form type in the EnableEvent attribute. For any other form, none of the handlers above
        /// apply.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
