/*
 * Handles data events of the resource group form by moving the form's values into a resource group
 * document object and letting that object decide the outcome. Before add, update and delete, a
 * fresh object is created through the factory and filled from the form. Its result then goes to
 * SetBubbleEvent, where false cancels the operation. After a record loads, the same object sets
 * whether the group code field can be edited. No state is kept between events, and HandleEvent
 * limits handling to one form type.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using CylaLia.ProcessForce.API.Core.Factory;
namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    /// <summary>
    /// Binds this handler to data events of the DORBEFEN_ResourceGroup form.
    /// </summary>
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        #region FormDataEvents

        /// <summary>
        /// Builds a resource group object from the form. LoadToFormBeforeAdd then decides whether
        /// the add proceeds.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;

                // The object is created with an empty key, so its data comes only from the
                // LoadFromForm call that follows.
                IResourceGroup upo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.UdtResourceGroup) as IResourceGroup;
                 
                (upo as UIUDOBean).LoadFromForm(oForm);
                try
                {
                    // The boolean from LoadToFormBeforeAdd decides whether the add proceeds; if it
                    // throws, the status bar shows the error and the add is cancelled.
                    SetBubbleEvent((upo as UIUDOBean).LoadToFormBeforeAdd(oForm));
                }
                catch (Exception ex)
                {
                    // The status bar text joins the translated "DORBEFEN_AddError" text, a colon
                    // and the exception message.
                    ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }


             
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after a completed add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the add path but calls LoadToFormBeforeUpdate. On an exception it shows the
        /// translated update error and cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
              
                IResourceGroup upo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.UdtResourceGroup) as IResourceGroup;
                 
                (upo as UIUDOBean).LoadFromForm(oForm);
                try
                {
                    SetBubbleEvent((upo as UIUDOBean).LoadToFormBeforeUpdate(oForm));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after a completed update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // The form comes from the application's active form, not from businessObjectInfo
                // as in the other handlers.
                var oForm = ConnectionHolder.Application.Forms.ActiveForm;


                IResourceGroup upo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.UdtResourceGroup);
                try
                {
                    // The form stays frozen while its values are read. The finally block unfreezes
                    // it even when LoadFromForm or CanDelete throws.
                    oForm.Freeze(true);
                    (upo as UIUDOBean).LoadFromForm(oForm);

                    // A false result from CanDelete cancels the delete and shows the object's
                    // ErrorDescription. An exception also cancels it, showing the exception
                    // message.
                    if (!upo.CanDelete())
                    {
                        SetBubbleEvent(false, upo.ErrorDescription);

                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }




            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the object reads the form and then writes back to it. CanDelete
        /// then decides whether grpCodBox can be edited.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                var oForm = businessObjectInfo.CurrentForm;

                IResourceGroup upo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.UdtResourceGroup) as IResourceGroup;
                
                (upo as UIUDOBean).LoadFromForm(oForm);
                (upo as UIUDOBean).LoadToForm(oForm);

                if (!upo.CanDelete())
                {
                    // A group that cannot be deleted gets a read-only code field. Otherwise the
                    // field is made editable again, so a value set for an earlier record does not
                    // carry over.
                    oForm.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    oForm.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns true only when the event comes from the "DORBEFEN_ResourceGroup" form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion
    }
}
