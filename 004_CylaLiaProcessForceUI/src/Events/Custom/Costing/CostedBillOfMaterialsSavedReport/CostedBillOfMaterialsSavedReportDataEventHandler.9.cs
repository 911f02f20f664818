/*
 * Runs business logic around the data events of the saved costed bill of materials report form,
 * with update and delete each split into a before and an after step. The before handlers store the
 * current form and a new costed bill of materials bean in the temporaryForm and temporaryUdo
 * fields. They copy the form into the bean, check it, and cancel the action through
 * SetBubbleEvent(false, …) when a check fails or an exception is thrown. The matching after
 * handlers reuse those two fields, so each after call depends on its before call having run first;
 * they then unfreeze the form and release it. The load handler uses only a local bean, and
 * HandleEvent limits every handler to forms whose type is "DORBEFEN_CBMRep".
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    [EnableEvent("DORBEFEN_CBMRep")]
    internal partial class CostedBillOfMaterialsSavedReportDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form and fills a fresh bean from it, passing true as the second argument. If
        /// LoadToFormBeforeUpdate returns false, the update is cancelled with a translated message
        /// that carries the bean's ErrorDescription. On success the form stays frozen, and
        /// OnFormDataUpdateAfter unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                if (!((temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm)))
                {
                    // The form is unfrozen before the update is cancelled, so a rejected update
                    // does not leave it frozen.
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError",
                        ((temporaryUdo as IUDOBean).ErrorDescription)));
                }
            }
            catch (Exception ex)
            {
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false,
                    Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message));
            }
        }

        /// <summary>
        /// Passes the save result to the bean, writes the bean back to the form, and then sets the
        /// "Load" user data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                try
                {
                    var ds = temporaryForm.DataSources;
                    var container = ds.UserDataSources;
                    // Item throws when the form has no "Load" data source, so control moves to the
                    // catch block below, which creates it.
                    var item = container.Item("Load");
                    try
                    {
                        item.ValueEx = "1";
                    }
                    finally
                    {
                        // Releases the three COM wrappers in reverse order of acquisition, even if
                        // setting the value fails.
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(container);
                        Memory.ReleaseComObject(ds);
                    }
                }
                catch
                {
                    var addDs = temporaryForm.DataSources;
                    var addContainer = addDs.UserDataSources;
                    try
                    {
                        // Creates the missing source as a short number of length 5 and sets it to
                        // the same "1", so both paths end with the same flag.
                        var added = addContainer.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            added.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(added);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(addContainer);
                        Memory.ReleaseComObject(addDs);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
            }
            finally
            {
                // Ends the lifetime of the form stored by OnFormDataUpdateBefore: the form is
                // unfrozen and its COM reference released whether or not the steps above
                // succeeded.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Fills a fresh bean from the form and cancels the delete when CanDelete returns false or
        /// when any step throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                if (!((temporaryUdo as IUDOBean).CanDelete()))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false,
                    Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message));
            }
            finally
            {
                // Unlike the update path, the form is unfrozen here straight away, before the
                // delete goes ahead.
                temporaryForm.Freeze(false);
            }
        }

        /// <summary>
        /// Reports the delete result to the bean saved by OnFormDataDeleteBefore, then releases the
        /// stored form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Works on a local bean rather than the shared fields: it reads the loaded form and lets
        /// LoadToFormAfterLoad write derived values back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                ICostedBillOfMaterials udo = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials);

                (udo as UIUDOBean).LoadFromForm(frm);
                (udo as UIUDOBean).LoadToFormAfterLoad(frm);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(frm);
            }
        }

        /// <summary>
        /// Accepts only events from forms of type "DORBEFEN_CBMRep", matching the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_CBMRep";
            return result;
        }
    }
}
