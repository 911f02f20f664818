/*
 * Handles the add, update, delete and load data events for forms of type "DORBEFEN_ItemTxtGrp".
 * Most handlers freeze the form and build a fresh item text group document from the factory. The
 * form's values are read into the document, which then validates them or writes back to the form.
 * A failed check or a caught exception cancels the event through SetBubbleEvent(false) with a
 * message. After an update, the form is reloaded from a new document and a "Load" user data source
 * is set to "4".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    /// <summary>
    /// This form type string is repeated in the check in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler()
        {
        }
        
        /// <summary>
        /// Uses the active form, not the FormUID in businessObjectInfo. LoadToFormBeforeAdd's
        /// result decides whether the add continues. A false result passes the document's
        /// ErrorDescription, and an exception passes its message instead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The form stays frozen while values move in both directions. The finally block
                // always unfreezes it, including after a caught exception.
                form.Freeze(true);

                IItemTextGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                (udo as UIUDOBean).LoadFromForm(form);

                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Follows the same pattern as the before-add handler, with LoadToFormBeforeUpdate deciding
        /// whether the update goes ahead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                IItemTextGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                (udo as UIUDOBean).LoadFromForm(form);

                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one finds the form by the event's FormUID and has no
        /// outer catch, so exceptions propagate. filterForm starts as null so that finally only
        /// unfreezes a form that was actually found.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form filterForm = null;
            try
            {
                filterForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                filterForm.Freeze(true);

                (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup as UIUDOBean).LoadToForm(filterForm);

                try
                {
                    // If Item fails, for example because "Load" does not exist yet, the catch adds
                    // it as a short number of size 5 and then sets the value. Any later call
                    // therefore finds the source already present.
                    filterForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    filterForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    filterForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                if (filterForm != null)
                    filterForm.Freeze(false);
            }

        }

        /// <summary>
        /// The document is created outside the try block, so a factory failure is not caught here.
        /// Only a false CanDelete or an exception cancels the delete. On success the bubble event
        /// is left untouched.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            IItemTextGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);

                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Copies the loaded form values into a new document and immediately writes them back with
        /// LoadToForm, so the document sets the form from its own state after each load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                IItemTextGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is "DORBEFEN_ItemTxtGrp" are handled, which matches the
            // EnableEvent type.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
        }
    }
}
