/*
 * Handles data events for item phrase group forms by creating a new item-phrase bean from the
 * factory for each event and passing form data through it. Before add, update and delete, the bean
 * is filled from the form, and its check result decides whether SetBubbleEvent gets true or false
 * with an error message. After update and load, the bean writes its data back to the form. Each
 * handler freezes the form while it works and unfreezes it in a finally block.
 */
using System;
using SAPbouiCOM;

using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.Core.Windows;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Beans.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core;
using CylaLia.ProcessForce.UI.Standard;
using NLog;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// The attribute and HandleEvent give the same form type string, so a change to one should be
    /// matched in the other.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler()
        {

        }

        /// <summary>
        /// Fills the bean from the active form, then LoadToFormBeforeAdd decides the outcome: false
        /// passes the bean's ErrorDescription to SetBubbleEvent(false, ...), and true calls
        /// SetBubbleEvent(true).
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The active form is used here rather than a lookup by businessObjectInfo.FormUID,
            // unlike OnFormDataUpdateAfter.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // A new bean is made for each event, so no bean state carries over between calls.
                var udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ITEMPHRASES) as IItemPhraseGroup;

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception O_Ex)
            {
                // Any exception from freezing, loading or checking becomes a refused event that
                // carries the exception message.
                SetBubbleEvent(false, O_Ex.Message);
            }
            finally
            {
                // Runs on every path out of the try, so the form is unfrozen whether the check
                // passed, failed or threw.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Follows the same steps as the add handler, but the check is LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ITEMPHRASES) as IItemPhraseGroup;

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception O_Ex)
            {
                SetBubbleEvent(false, O_Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by the event's FormUID rather than taken as the active form.
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // There is no catch here, so exceptions reach the caller after the finally unfreezes
            // the form.
            try
            {
                form.Freeze(true);
                (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ITEMPHRASES) as IItemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                try
                {
                    // If reading the Load user data source throws, for example because the form
                    // has none yet, the catch creates it and sets the value there.
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    // Created as a short number of size 5, then given the same value 4 as in the
                    // try.
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally 
            {
                form.Freeze(false);
            }
        
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // The bean is created before the try, so an exception from the factory here is not
            // turned into a refused event.
            var udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ITEMPHRASES) as IItemPhraseGroup;
            try
            {
                form.Freeze(true);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // Only a failed CanDelete check refuses the delete; when it passes, SetBubbleEvent
                // is not called at all.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception O_Ex)
            {
                SetBubbleEvent(false, O_Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }

        }
       
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // Reads the loaded form into the bean and writes it straight back with LoadToForm,
                // all within one freeze.
                var udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ITEMPHRASES) as IItemPhraseGroup;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            }
            catch (Exception O_Ex)
            {
                SetBubbleEvent(false, O_Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
            
        }

        /// <summary>
        /// Handles only events raised by forms of type "DORBEFEN_ItemPhGrp", the same type named in
        /// the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
                // String.Equals here compares ordinally and is case-sensitive.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
        }
    }
}
