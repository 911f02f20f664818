/*
 * Handles data events for the item phrase group form. Before add, update and delete, each handler
 * gets a new item phrase group object from the factory, fills it from the form and lets that
 * object decide whether the operation may go on, reporting the result through SetBubbleEvent.
 * After load and update, the handlers write the object's values back into the form. Every handler
 * freezes the form while it works and unfreezes it in a finally block, so the form is unfrozen
 * even when a step throws.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.API.Localization;
using SAPbouiCOM;
using System;
using BoDataType = SAPbouiCOM.BoDataType;
using CylaLia.Core.UI.Events.Custom;
using Attributes = CylaLia.Core.UI.Attributes;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Validation runs on the active form, not on the form named in businessObjectInfo.
        /// LoadFromForm has to run first so that LoadToFormBeforeAdd sees the form's current
        /// values. A false result cancels the add with the object's ErrorDescription; otherwise the
        /// add goes on.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    currentForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ItemPhGrp) as IItemPhraseGroup;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm))
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // An exception inside the inner try becomes a cancelled add carrying its
                    // message and is not passed on. Only a failure outside it, such as reading the
                    // active form, reaches the outer catch and is rethrown.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Works the same way as the add handler, but LoadToFormBeforeUpdate decides whether the
        /// update may go ahead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    currentForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ItemPhGrp) as IItemPhraseGroup;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(currentForm))
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the before handlers, this one looks up the form by businessObjectInfo.FormUID and
        /// catches no exception, so a failure propagates. Values are pushed from the object to the
        /// form without first being read from it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    currentForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ItemPhGrp) as IItemPhraseGroup;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(currentForm);
                    try
                    {
                        // If setting the "Load" user data source throws, the code treats the
                        // source as missing. It then creates it as a short number of length 5 and
                        // sets the value again.
                        currentForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        currentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        currentForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    currentForm.Freeze(false);
                }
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
                Form currentForm = ConnectionHolder.Application.Forms.ActiveForm;
                // The object is created before the inner try, so a factory failure is rethrown
                // instead of becoming a cancelled delete.
                IItemPhraseGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ItemPhGrp) as IItemPhraseGroup;
                try
                {
                    currentForm.Freeze(true);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                    // When CanDelete refuses, the delete is cancelled with the object's error, and
                    // the finally block still unfreezes the form after the return. When it allows
                    // the delete, this handler makes no SetBubbleEvent call.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The loaded values are read from the form into the object and then written
                // straight back, so the form shows the object's version of the loaded record.
                Form currentForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    currentForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ItemPhGrp) as IItemPhraseGroup;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(currentForm);
                }
                catch (Exception ex)
                {
                    // A failure here sets the bubble flag to false with the message instead of
                    // propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool res;
            // Only the form type "DORBEFEN_ItemPhGrp" is handled; the comparison is exact and
            // case-sensitive.
            res= businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
            // A null FormTypeEx would make the Equals call throw instead of returning false.
            return res;
        }
    }
}
