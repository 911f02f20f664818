/*
 * Runs the business checks for the item ingredient data form around add, update, delete and load
 * in the client. Each handler builds a fresh ingredient data object from the factory, fills it
 * from the form, and cancels the operation with a status-bar error when a check fails or throws.
 * The update pair is the only one that shares state: the before handler stores the form and object
 * in class fields, and the after handler reuses them. The "Load" user data source is set to "0"
 * before each load and to "6" after an update.
 */
using PostSharp.Patterns.Diagnostics;
using System;
using System.Runtime.InteropServices;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using SAPStatics = SAPbobsCOM;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using LanguageHelper = CylaLia.Core.UI.Tools.LanguageHelper;
using Messages = CylaLia.Core.UI.Tools.Messages;
using CylaLia.Core;
using CylaLia.Core.Resources;
using CylaLia.ProcessForce.API.Core.Trackers;
using TechForce.UI.Tools.View;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public ItemIngredientDataDataEventHandler()
        {
        }

        #region Overrides
   
        /// <summary>
        /// Runs before a new record is saved. It reads the form into a new object, and
        /// LoadToFormBeforeAdd decides whether the add may go ahead; false or any exception stops
        /// the add. The finally block unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                // The object is created with an empty key, so it holds only what LoadFromForm
                // copies from the screen.
                IItemIngredientData tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm) == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception E)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", E.Message);
                ExceptionHandler.RegisterError(E.Message, true, E);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
    


        /// <summary>
        /// Stores the form and object in fields instead of locals because OnFormDataUpdateAfter
        /// reuses them. When the check passes, the form stays frozen, and OnFormDataUpdateAfter
        /// unfreezes it. For that reason the form is unfrozen here only on the failure paths.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

                if (((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception E)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", E.Message);
                ExceptionHandler.RegisterError(E.Message, true, E);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Relies on OnFormDataUpdateBefore having set tempForm and tempUdo for this same update.
        /// It pushes the stored object back onto the form and then unfreezes the form left frozen
        /// by the before handler.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add throws when "Load" already exists, for example after OnFormDataLoadBefore
                // has run. The empty catch lets the value be set further down in either case.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch { }
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception E)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", E.Message);
                ExceptionHandler.RegisterError(E.Message, true, E);
            }
            try
            {
                // Errors here are ignored, so a failed write leaves the earlier value of "Load" in
                // place.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch { }
        }


        /// <summary>
        /// The delete is cancelled when CanDelete returns false or when anything throws. The
        /// object's ErrorDescription is shown as the reason.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IItemIngredientData tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

                if (tempUdo.CanDelete() == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception E)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", E.Message);
                ExceptionHandler.RegisterError(E.Message, true, E);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

   
   
        /// <summary>
        /// Refreshes the form from the record that was just loaded and clears the certificates
        /// shown for the previous record. It does not cancel anything on error, because the load
        /// has already happened. It only reports the error.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IItemIngredientData tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);

                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
             
                // A form in view mode stays read-only. Every other mode is reset to OK, so the
                // loaded record is not treated as changed.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (Exception E)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", E.Message);
                ExceptionHandler.RegisterError(E.Message, true, E);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from forms whose type is exactly "DORBEFEN_ItmIgdData" are routed to this
        /// handler.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData");
        }


        /// <summary>
        /// Gets the form through the application by its UID. It sets "Load" to "0" and creates the
        /// data source first when Item throws because it does not exist yet.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// After a successful add, the item name and unit fields are blanked so they do not carry
        /// over to the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// The same clearing runs after a delete, so the removed record's item name and unit do not
        /// stay on screen.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }



        /// <summary>
        /// Blanks the ItmNme and ItmUom user data sources and then releases the COM wrappers,
        /// innermost first. Any error, such as a missing data source, is swallowed. The finally
        /// block still unfreezes the form.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                DataSource dataSource = tempForm.DataSources;
                UserDataSources userDataSource = dataSource.UserDataSources;
                UserDataSource udsItmNme = userDataSource.Item("ItmNme");
                UserDataSource udsItmUom = userDataSource.Item("ItmUom");

                udsItmNme.ValueEx = "";
                udsItmUom.ValueEx = "";

                // The wrappers are released in reverse order of how they were obtained. This
                // happens after the values are written, because the wrappers cannot be used once
                // released.
                Marshal.ReleaseComObject(udsItmUom);
                Marshal.ReleaseComObject(udsItmNme);
                Marshal.ReleaseComObject(userDataSource);
                Marshal.ReleaseComObject(dataSource);
            }
            catch
            {
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        #endregion
    }
}
