/*
 * Handles data events for DORBEFEN_ItemGrpGrp forms. Each event gets a fresh item group group
 * document from the factory and moves data between that document and the form. Before an add or
 * update, the form contents are loaded into the document and checked by the matching
 * LoadToFormBefore method. Before a delete, CanDelete decides. A refusal or exception reports
 * false with a message through SetBubbleEvent. Each handler freezes the form first and unfreezes
 * it in a finally block, so redraw resumes even when a step throws.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler() { }

        /// <summary>
        /// The document is filled from the form first, so LoadToFormBeforeAdd checks what the user
        /// entered. A false result reports the document's ErrorDescription, and true reports
        /// success.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroupGroup itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                if (!(itemGroupGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                else
                    this.SetBubbleEvent(true);
            }
            catch (System.Exception exc)
            { this.SetBubbleEvent(false, exc.Message);}
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            /*nothing to do here */
        }

        /// <summary>
        /// Follows the same path as the add handler, but validation goes through
        /// LoadToFormBeforeUpdate instead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroupGroup itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                if (!(itemGroupGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                else
                    this.SetBubbleEvent(true);
            }
            catch (System.Exception exc)
            {this.SetBubbleEvent(false, exc.Message);}
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the form by the event's FormUID rather than the active form. There is no catch
            // here, so an exception leaves this method once the finally block has unfrozen the
            // form.
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup as UIUDOBean).LoadToForm(form);
                // Item throws when the Load user data source does not exist yet. The catch then
                // adds it as a short number of size 5 and sets the same value, so later calls take
                // the first branch.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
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
            // Created outside the try block, so a factory failure here is not turned into a
            // SetBubbleEvent message.
            IItemGroupGroup itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
            try
            {
                form.Freeze(true);
                (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                // Only a refusal is reported. When CanDelete returns true, no bubble value is set
                // here.
                if (!itemGroupGroup.CanDelete())
                    SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
            }
            catch (System.Exception exc)
            {this.SetBubbleEvent(false, exc.Message);}
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The document is read from the freshly loaded form and written straight back, with no
        /// validation step in between.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroupGroup itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                (itemGroupGroup as UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception exc)
            {
                this.SetBubbleEvent(false, exc.Message);}
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Only events from forms of type DORBEFEN_ItemGrpGrp are handled, matching the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals compares ordinally and case-sensitively, so a form type that differs
            // only in case is not handled.
            bool ret = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
            return ret;
        }
    }
}
