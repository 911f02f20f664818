/*
 * Handles the data events of the DORBEFEN_ItmIgdData form for item ingredient data. Before an add,
 * update or delete, it creates an IItemIngredientData object from the factory, fills it from the
 * form and lets it validate. If validation fails or throws, it shows a status bar error and
 * cancels the event. After a load or an update, it writes the object back to the form. An update
 * spans two calls that share tempForm and tempUdo, so OnFormDataUpdateBefore must run first. After
 * an add or delete, the ItmNme and ItmUom user data sources are blanked.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Events.Base;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData

{
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("DORBEFEN_ItmIgdData")]
    class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public ItemIngredientDataDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Validates a new document before it is saved. LoadToFormBeforeAdd returns false when the
        /// add must not go ahead, and the object's ErrorDescription is then shown. An exception is
        /// shown and registered, and it also cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing suspends redraw while the object reads form values. The finally block
                // releases it on every path.
                form.Freeze(true);
                IItemIngredientData udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemIngredientData) as CylaLia.ProcessForce.API.Documents.Ingredients.IItemIngredientData;
                ((UIUDOBean)udo).LoadFromForm(form);
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)udo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception Ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Unlike add, this handler does not unfreeze the form on success. The form stays frozen
        /// and the object stays in tempUdo so that OnFormDataUpdateAfter can write it back and
        /// release the freeze. Only the failure paths unfreeze here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemIngredientData) as CylaLia.ProcessForce.API.Documents.Ingredients.IItemIngredientData;
             ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }

            }
            catch (Exception Ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo having been set by OnFormDataUpdateBefore. The first
        /// block adds the Load source and ignores the error raised when that source already exists.
        /// The object is then written back to the form, and the freeze left by the before handler
        /// is released whether or not that write succeeds.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (Exception)
            {

            }

            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception Exc)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Exc.Message, true, Exc);
            }


            try
            {
                // Errors are ignored here, so a failure to set Load never reaches the user.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (Exception)
            {
                
            }
        }
        
        /// <summary>
        /// Delete is blocked when CanDelete on the object filled from the form returns false, or
        /// when anything throws. The finally block unfreezes the form in every case.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IItemIngredientData udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemIngredientData) as CylaLia.ProcessForce.API.Documents.Ingredients.IItemIngredientData;
                ((UIUDOBean)udo).LoadFromForm(form);
                if (!((IUDOBean)udo).CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)udo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception Ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Reads the loaded values into a new object and writes them back through it, then clears
        /// certificates on the form. After these writes the mode is reset to OK, except in view
        /// mode, which is kept.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IItemIngredientData udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemIngredientData) as CylaLia.ProcessForce.API.Documents.Ingredients.IItemIngredientData;
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToForm(form);
                Forms.Custom.Ingredients.ItemIngredientData.ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);

                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception Ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events whose FormTypeEx equals the form type named in the EnableEvent attribute
        /// reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        /// <summary>
        /// Looks the form up by FormUID through the application instead of using CurrentForm. Item
        /// throws when no source named Load exists, so the catch creates it as a short number and
        /// sets the same value. Any error in that second attempt propagates to the caller.
        /// </summary>
        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form SAPForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            

            try
            {
                SAPForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                SAPForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                SAPForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }
        
        /// <summary>
        /// Runs the base handling first, then blanks the item name and UoM user data sources so
        /// they do not keep values after the add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Same clearing as after an add, applied once a delete has completed.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }


        /// <summary>
        /// Sets ItmNme and ItmUom to empty strings, then releases the COM wrappers in the reverse
        /// order of retrieval. Any error, such as a missing source, is swallowed and skips the
        /// remaining releases, but the form is still unfrozen.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var dss = form.DataSources;
                var uds = dss.UserDataSources;

                var itemName = uds.Item("ItmNme");
                var itemUomCode = uds.Item("ItmUom");

                itemName.ValueEx = "";
                itemUomCode.ValueEx = "";

                System.Runtime.InteropServices.Marshal.ReleaseComObject(itemUomCode);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itemName);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uds);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dss);
            }
            catch
            {
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
