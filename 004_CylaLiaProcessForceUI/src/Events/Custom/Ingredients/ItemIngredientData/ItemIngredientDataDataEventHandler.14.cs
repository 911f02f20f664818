/*
 * Handles the data events of the form whose type is DORBEFEN_ItmIgdData and keeps that form and an
 * item ingredient data document in step. Before an add, update or delete, it builds a fresh
 * document from the form, lets the document validate or prepare the form, and cancels the action
 * with a status bar error if that fails. Updates are split across two events: the before handler
 * stores the form and document in the tempForm and tempUdo fields, and the after handler reuses
 * them to reload the form. A "Load" user data source is set to 0 before a load and to 6 after an
 * update. After an add or delete, the ItmNme and ItmUom sources are blanked.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItmIgdData")]
    internal partial class ItemIngredientDataDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        #region Constructor
        public ItemIngredientDataDataEventHandler()
        {
        }
        #endregion

        #region IEventHandler
        /// <summary>
        /// Validates the new record through the document before it is added, and cancels the add if
        /// validation fails or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                // The document type enum is cast to int and then to ObjectTypes to select the item
                // ingredient data document. If the as cast yields null, the next call throws and
                // the catch below cancels the add.
                IItemIngredientData currentUdo =  CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, (CylaLia.ProcessForce.API.Core.ObjectTypes)(int)ProcessForceDocumentTypeEnum.ItemIngredientData) as CylaLia.ProcessForce.API.Documents.Ingredients.IItemIngredientData;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)currentUdo).LoadFromForm(currentForm);
                // LoadToFormBeforeAdd returning false means the document refused the add, and its
                // ErrorDescription gives the reason.
                if (!((CylaLia.ProcessForce.API.Core.UIUDOBean)currentUdo).LoadToFormBeforeAdd(currentForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", currentUdo.ErrorDescription);
                    // Passing false to SetBubbleEvent stops the add from going ahead. The finally
                    // block still unfreezes the form.
                    this.SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }
        /// <summary>
        /// Unlike the other before handlers, this one leaves the form frozen when it succeeds.
        /// OnFormDataUpdateAfter reuses tempForm and tempUdo from here and unfreezes the form. Each
        /// failure path unfreezes the form itself.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo =  CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, (CylaLia.ProcessForce.API.Core.ObjectTypes)(int)ProcessForceDocumentTypeEnum.ItemIngredientData) as CylaLia.ProcessForce.API.Documents.Ingredients.IItemIngredientData;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                    tempForm.Freeze(false);
                    return;
                }
            }
            catch (System.Exception e)
            {
                // tempForm is assigned before anything that can throw except the CurrentForm
                // getter. If that getter throws, tempForm still holds the form from an earlier
                // update or null.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Relies on OnFormDataUpdateBefore having set tempForm and tempUdo for the same update. It
        /// pushes the stored document back into the form and then unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates the "Load" source in case this form lacks one. The error from Add when
                // the source already exists is ignored on purpose.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (System.Exception)
            {
            }

            try
            {
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                // The freeze from OnFormDataUpdateBefore is released here on success and in the
                // catch on failure, so the form does not stay frozen either way.
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }

            try
            {
                // Marks the form by setting "Load" to 6 after the reload. If the source is
                // missing, the error is swallowed.
                var uds = (tempForm.DataSources.UserDataSources.Item("Load")).Value = "6";
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Cancels the delete when the document built from the current form reports that it cannot
        /// be deleted, or when building it throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IItemIngredientData currentUdo =  CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, (CylaLia.ProcessForce.API.Core.ObjectTypes)(int)ProcessForceDocumentTypeEnum.ItemIngredientData) as CylaLia.ProcessForce.API.Documents.Ingredients.IItemIngredientData;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)currentUdo).LoadFromForm(currentForm);
                // CanDelete fills ErrorDescription with the reason it refuses, and that reason is
                // shown to the user.
                if (!currentUdo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", currentUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Runs after a record is shown. It refreshes the form by loading the document from the
        /// form and writing it straight back, then clears the certificates.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var currentUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, (CylaLia.ProcessForce.API.Core.ObjectTypes)(int)ProcessForceDocumentTypeEnum.ItemIngredientData) as CylaLia.ProcessForce.API.Documents.Ingredients.IItemIngredientData;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)currentUdo).LoadFromForm(currentForm);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)currentUdo).LoadToForm(currentForm);
                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
                // The programmatic refresh above writes to the form. The mode is reset to OK so
                // the record is not left looking edited, but view mode is kept as it is.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Limits every handler in this class to the form type named in the EnableEvent attribute.
        /// Events from other forms are not handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        /// <summary>
        /// Looks the form up by its FormUID and sets "Load" to 0 before the record loads.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // If Item fails, for example because the form has no "Load" source yet, the catch
                // adds a short number source of size 5 and then sets it.
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }
        /// <summary>
        /// Runs the base behaviour first, then blanks the item name and unit fields so they are
        /// empty for the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }
        #endregion
        /// <summary>
        /// Blanks the ItmNme and ItmUom user data sources on the given form. Any error, such as a
        /// missing source, is ignored, and the form is always unfrozen in finally.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                SAPbouiCOM.DataSource dataSources = form.DataSources;
                SAPbouiCOM.UserDataSources dataSources2 = dataSources.UserDataSources;
                SAPbouiCOM.UserDataSource userDataSource = dataSources2.Item("ItmNme");
                SAPbouiCOM.UserDataSource userDataSource2 = dataSources2.Item("ItmUom");
                // A single chained assignment sets both sources to an empty ValueEx.
                userDataSource.ValueEx = userDataSource2.ValueEx = "";
                // Releases the COM wrappers in reverse order of acquisition, from the individual
                // sources up to the DataSource. If an earlier line throws, the release steps are
                // skipped.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(userDataSource2);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(userDataSource);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dataSources2);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dataSources);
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
