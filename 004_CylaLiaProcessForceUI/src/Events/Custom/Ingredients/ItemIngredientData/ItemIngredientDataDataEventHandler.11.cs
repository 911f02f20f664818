/*
 * Validates and refreshes the item ingredient data form around its add, update, delete and load
 * operations. Each before-handler builds a fresh IItemIngredientData document from the factory and
 * fills it from the form. It vetoes the operation with SetBubbleEvent(false) and a status-bar
 * message when validation fails or throws. Update is split across two calls that share tempForm
 * and tempUdo: OnFormDataUpdateBefore freezes the form and keeps the document, and
 * OnFormDataUpdateAfter writes it back and unfreezes. A "Load" user data source is set to "0"
 * before a load and to "6" after an update, while add and delete finish by blanking the ItmNme and
 * ItmUom user data sources.
 */
using System;
using System.Runtime.InteropServices;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    internal partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before an add. The document read from the form must accept LoadToFormBeforeAdd,
        /// otherwise the add is vetoed and the document's ErrorDescription is shown. The form is
        /// frozen only for this call, and the finally block unfreezes it on every path.
        /// </summary>
        [LogMethod]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItmIgdData) as
                            IItemIngredientData;


                    // Fills the new document from the current form contents so the check below
                    // sees what the user entered.
                    udo.LoadFromForm(form);
                    if (!udo.LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    // An exception is both shown and registered, and it also vetoes the add, so a
                    // failing check does not let the add through.
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add and delete, the form and document go into the shared fields rather than
        /// locals, because OnFormDataUpdateAfter reuses this same document to reload the form. On
        /// success the form is left frozen here and is unfrozen in OnFormDataUpdateAfter.
        /// </summary>
        [LogMethod]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);

                    tempUdo =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItmIgdData) as
                            IItemIngredientData;

                    tempUdo.LoadFromForm(tempForm);
                    if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                            tempUdo.ErrorDescription);
                        SetBubbleEvent(false);

                        // With the update vetoed, the freeze taken above is released here instead
                        // of in OnFormDataUpdateAfter.
                        tempForm.Freeze(false);
                    }
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Completes the update begun in OnFormDataUpdateBefore using the tempForm and tempUdo it
        /// stored, so it relies on that call having run first for the same form.
        /// </summary>
        [LogMethod]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Creates the "Load" user data source if needed; any exception from Add, such
                    // as when the source already exists, is ignored, so the Item lookup below can
                    // still run.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch (Exception ex)
                {
                }

                try
                {
                    // Writes the stored document back to the form, then releases the freeze held
                    // since OnFormDataUpdateBefore. A failure is reported but does not veto
                    // anything, since the update has already taken place.
                    tempUdo.LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception e1)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e1.Message);
                    ExceptionHandler.RegisterError(e1.Message, true, e1);
                }

                try
                {
                    // Sets "Load" to "6"; any failure is ignored so this step never raises from
                    // the handler.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
                }
                catch (Exception ex1)
                {
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before a delete. CanDelete on the document filled from the form decides whether the
        /// delete may proceed, using the same veto and message pattern as the add check.
        /// </summary>
        [LogMethod]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItmIgdData) as
                            IItemIngredientData;

                    udo.LoadFromForm(form);
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// After the form loads a record, reads the form into a fresh document and writes it
        /// straight back with LoadToForm, then clears certificates through
        /// ItemIngredientDataFormHelper.
        /// </summary>
        [LogMethod]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItmIgdData) as
                            IItemIngredientData;

                    udo.LoadFromForm(form);
                    udo.LoadToForm(form);


                    ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
                    // Forces OK mode so the record counts as unchanged after the write-back,
                    // except in view mode, which is kept as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // Load errors are shown and registered but not vetoed, since the load has
                    // already happened.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Limits this handler to forms whose FormTypeEx is exactly "DORBEFEN_ItmIgdData"; the
        /// string comparison is case-sensitive.
        /// </summary>
        [LogMethod]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var ret = businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
                return ret;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [LogMethod]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Looks up the form by FormUID through the application rather than taking it from
                // CurrentForm.
                var form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // Resets "Load" to "0". If the data source is missing, Item throws and the
                    // catch creates it with size 5 before setting the same value. An exception
                    // inside that catch propagates to the caller.
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [LogMethod]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Runs the base after-add handling first, then blanks the ItmNme and ItmUom fields
                // so the next entry starts empty.
                base.OnFormDataAddAfter(ref businessObjectInfo);
                ClearUserDataSources(businessObjectInfo);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [LogMethod]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Mirrors the after-add path: base handling first, then the same two fields are
                // blanked.
                base.OnFormDataDeleteAfter(ref businessObjectInfo);
                ClearUserDataSources(businessObjectInfo);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Blanks the ItmNme and ItmUom user data sources on the form. Any exception, including a
        /// missing data source, is swallowed, and the finally block always unfreezes the form.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                DataSource dataSource = form.DataSources;
                UserDataSources uds = dataSource.UserDataSources;
                UserDataSource itemName = uds.Item("ItmNme");
                UserDataSource itemUoM = uds.Item("ItmUom");
                itemName.ValueEx = "";
                itemUoM.ValueEx = "";

                // Releases the COM wrappers innermost first, from the two data sources up to the
                // DataSources object. If an exception occurs above, these releases are skipped.
                Marshal.ReleaseComObject(itemUoM);
                Marshal.ReleaseComObject(itemName);
                Marshal.ReleaseComObject(uds);
                Marshal.ReleaseComObject(dataSource);
            }
            catch (Exception)
            {
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
