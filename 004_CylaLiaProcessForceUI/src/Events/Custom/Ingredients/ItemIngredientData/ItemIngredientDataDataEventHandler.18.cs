/*
 * Handles SAP Business One data events for the DORBEFEN_ItmIgdData form, which HandleEvent selects
 * by exact form type. Before add, update and delete, each handler creates a new document from the
 * factory, fills it from the form and lets it validate. A failed check shows a status-bar error
 * and sets the bubble event to false, which cancels the action. Update is split across two calls
 * that share the tempForm and tempUdo members, so the after-handler depends on the before-handler
 * having run first. A "Load" user data source is set to 0 before each load and to 6 after each
 * update, and after add or delete the ItmNme and ItmUom sources are emptied.
 */
using CylaLia.BaseLayer;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using CylaLia.ProcessForce.UI.Resources.Translation;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    internal partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public ItemIngredientDataDataEventHandler()
        {
        }

        /// <summary>
        /// Loads a new document from the current form and lets LoadToFormBeforeAdd decide whether
        /// the add may proceed; when it returns false, its ErrorDescription becomes the status-bar
        /// message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freeze pauses redraw while the document reads and writes form items; the
                    // finally block always lifts it, including on the early returns.
                    tempForm.Freeze(true);
                    IItemIngredientData tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ItmIgdData) as IItemIngredientData);
                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription);
                        // In SAP Business One's event model, a false bubble event cancels the
                        // pending add, so the record is not saved.
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during validation is shown, logged through ExceptionHandler
                    // and also blocks the add instead of escaping to the caller.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    return;

                }
                finally
                {
                    tempForm.Freeze(false);
                }

            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add and delete, this keeps the form and the document in the shared tempForm and
        /// tempUdo members so that OnFormDataUpdateAfter can reuse them.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // There is no finally here: each failure path unfreezes the form itself, and on
                // success the form stays frozen until OnFormDataUpdateAfter calls Freeze(false).
                tempForm.Freeze(true);
                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ItmIgdData) as IItemIngredientData);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);return;
                }
            }
            catch (Exception ex)
            {tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
        }

        /// <summary>
        /// Writes the document prepared in OnFormDataUpdateBefore back into the same form, then
        /// sets "Load" to 6.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {


                try
                {
                    // Add throws when "Load" already exists, and the empty catch ignores that, so
                    // this only creates the source when it is absent.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch (Exception)
                { }
                try
                {
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                    // Ends the freeze started in OnFormDataUpdateBefore; the catch below does the
                    // same, so the form is unfrozen even when LoadToForm throws.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {tempForm.Freeze(false);
                    // Errors here are only shown and logged, and the bubble event is left as it
                    // is.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // A failure to set the marker is ignored, so it never surfaces as an error
                    // after the update.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = 6.ToString();
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the record into a document and asks it whether the record may be deleted;
        /// CanDelete returning false, or any exception, cancels the delete with a status-bar error.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IItemIngredientData tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ItmIgdData) as IItemIngredientData);
                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                    if (!((IUDOBean)tempUdo).CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)tempUdo).ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    return;

                }
                finally
                {
                    tempForm.Freeze(false);
                }

            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Reads the loaded record into a new document and writes it back through
                    // LoadToForm before ClearCertificates runs on the same form.
                    tempForm.Freeze(true);
                    IItemIngredientData tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ItmIgdData) as IItemIngredientData);
                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                    ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
                    // Forms that are not in view mode are set to OK mode after loading, while a
                    // view-mode form keeps its mode.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                    return;
                }
                catch (Exception ex)
                {
                    // A load error is only shown and logged; this after-event does not change the
                    // bubble event.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    return;

                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Only events from the DORBEFEN_ItmIgdData form type reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The == comparison is exact and case-sensitive, so any other form type returns
                // false.
                bool tempBoolean = (businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData");
                return tempBoolean;
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Resets "Load" to 0 before every load, looking the form up by FormUID through the
        /// application held by ConnectionHolder.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // Item throws when "Load" does not exist yet; the catch then creates it with
                    // Add and sets the same 0, so later reads find it.
                    form.DataSources.UserDataSources.Item("Load").Value = 0.ToString();
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = 0.ToString();
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the base add handling first, then empties ItmNme and ItmUom.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                base.OnFormDataAddAfter(ref businessObjectInfo);
                ClearUserDataSources(businessObjectInfo);
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the base delete handling first, then empties ItmNme and ItmUom, as after an add.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                base.OnFormDataDeleteAfter(ref businessObjectInfo);
                ClearUserDataSources(businessObjectInfo);
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the ItmNme and ItmUom user data sources to empty strings while the form is frozen.
        /// Any exception, such as Item failing on a missing source, is swallowed, and the finally
        /// block always unfreezes the form.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                SAPbouiCOM.DataSource ds = form.DataSources;
                SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                SAPbouiCOM.UserDataSource udsItmNme = uds.Item("ItmNme");
                SAPbouiCOM.UserDataSource udsItmUom = uds.Item("ItmUom");
                udsItmNme.ValueEx = "";
                udsItmUom.ValueEx = "";
                // ReleaseComObject frees each COM wrapper obtained above right away instead of
                // waiting for garbage collection, starting with the last one obtained.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(udsItmUom);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(udsItmNme);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uds);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ds);

                return;
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
