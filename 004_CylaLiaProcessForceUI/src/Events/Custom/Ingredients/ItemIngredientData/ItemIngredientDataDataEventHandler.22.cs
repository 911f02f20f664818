/*
 * Handles the data events of forms of type DORBEFEN_ItmIgdData. Before add, update or delete it
 * fills a fresh ingredient-data UDO from the form and runs that operation's check, cancelling the
 * event with a status-bar error when the check fails or throws. Update is split across two calls:
 * the before handler keeps the form and UDO in shared fields, and the after handler reuses them to
 * reload the form, so it depends on the before handler having run first. Load events reset a
 * "Load" user data source and refresh the form, and add or delete clears the item name and unit
 * sources.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Ingredients;
    using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_ItmIgdData")]
    internal partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public ItemIngredientDataDataEventHandler()
        {
        }

        /// <summary>
        /// The UDO is filled from the form, and LoadToFormBeforeAdd decides whether the add goes
        /// on. A false result or any exception cancels it through SetBubbleEvent(false), showing
        /// the UDO's ErrorDescription or the exception message.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Redrawing is frozen while the UDO works, and the finally block unfreezes the
                // form on every outcome.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception Ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The form and UDO go into tempForm and tempUdo rather than locals, so
        /// OnFormDataUpdateAfter can load this same UDO back into the form. On success the form is
        /// left frozen here, and the after handler unfreezes it.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    // Only on a rejected update is the form unfrozen here, since the update is
                    // cancelled and the after handler cannot be relied on to do it.
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception Ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates the "Load" user data source. Any failure, such as the source already
                // existing from OnFormDataLoadBefore, is ignored so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (System.Exception)
            {
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception Ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }

            try
            {
                // Marks "Load" as "6" once the reload has been attempted, ignoring any failure to
                // reach the source.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (System.Exception)
            {
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (udo as UIUDOBean).LoadFromForm(form);
                // Delete is gated by the UDO's CanDelete() check rather than a LoadToForm check. A
                // false result cancels the delete and shows the UDO's ErrorDescription.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception Ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is refreshed by a round trip through the UDO: it is read from the form
                // and then written back. Certificates are cleared afterwards.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);

                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);

                // Writing values back can leave the form in update mode, so it is forced to OK
                // mode so the loaded record does not appear modified. View mode is left unchanged,
                // so a read-only form stays read-only.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception Ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Determines whether the data event is handled, based on the Form Type.
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ItmIgdData are handled, the same ID used in the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID through the application object. "Load" is set to
            // "0" before every load, and if setting it throws, the source is added first and then
            // set.
            var form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            { form.DataSources.UserDataSources.Item("Load").Value = "0"; }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The base handler runs before the user data sources are cleared.
            base.OnFormDataAddAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Blanks the ItmNme and ItmUom user data sources so values typed for the added or deleted
        /// record do not remain on the form. Any failure, such as a missing source, is swallowed,
        /// and the finally block always unfreezes the form.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                SAPbouiCOM.DataSource dataSource = form.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                SAPbouiCOM.UserDataSource itemName = userDataSources.Item("ItmNme");
                SAPbouiCOM.UserDataSource uom = userDataSources.Item("ItmUom");
                itemName.ValueEx = "";
                uom.ValueEx = "";
                // The COM wrappers are released in reverse order of acquisition. This happens only
                // on the success path, because an exception jumps straight to the catch.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uom);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itemName);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(userDataSources);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dataSource);
                return;
            }
            catch { return; }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
