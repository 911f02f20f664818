/*
 * Handles data events for forms of type "DORBEFEN_ItemPrpGrp", with HandleEvent passing only those
 * forms on. Before an add, update or delete, each handler builds a new item property group
 * document from the form's current values and lets that document decide whether SAP Business One
 * goes ahead. After a load or update, the document is written back onto the form. Update-before
 * keeps its form and document in the fields tempForm and tempUdo, and update-after reuses them, so
 * it relies on update-before having run for the same form. Failures inside the inner blocks show a
 * status bar message and cancel the event; anything else is rethrown.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Items.Helpers;
using CylaLia.ProcessForce.UI.Components;
using CylaLia.ProcessForce.UI.Events.BaseEvents;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Custom;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    /// <summary>
    /// The form type registered here is the same one HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                // The factory is given an empty string and the item property group object type,
                // and the result is then filled from the form.
                IItemPropertyGroup parameter = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itt_UDO_ItemPropertyGroup) as IItemPropertyGroup;
                ((UIUDOBean)parameter).LoadFromForm(form);
                try
                {
                    // The boolean from LoadToFormBeforeAdd becomes the bubble flag, so false stops
                    // the add.
                    this.SetBubbleEvent(((UIUDOBean)parameter).LoadToFormBeforeAdd(form));
                }
                catch (System.Exception ex)
                {
                    // The exception text becomes the argument of the message key, and bubbling is
                    // turned off so the add does not go ahead.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", new object[]
                    {
                        ex.Message
                    });
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                // The outer catch rethrows unchanged, so errors in creating or loading the
                // document reach the caller.
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields rather than locals because OnFormDataUpdateAfter writes this
                // same document back onto this same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itt_UDO_ItemPropertyGroup) as IItemPropertyGroup;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                try
                {
                    // As with an add, the returned boolean decides whether the update continues.
                    this.SetBubbleEvent(((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm));
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", new object[]
                    {
                        ex.Message
                    });
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding throws if a "Load" user data source already exists on the form, for
                    // example on a second update. The empty catch swallows that so the existing
                    // source is reused.
                    this.tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                { }
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Marks the form with Load set to "1" once the stored document has been written
                // back.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                IItemPropertyGroup parameter = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itt_UDO_ItemPropertyGroup) as IItemPropertyGroup;
                try
                {
                    // Redraw stays frozen while the form is read, and the finally block unfreezes
                    // it even if reading or CanDelete throws.
                    form.Freeze(true);
                    ((UIUDOBean)parameter).LoadFromForm(form);
                    if (!((IUDOBean)parameter).CanDelete())
                    {
                        // A refused delete is cancelled with the document's own ErrorDescription
                        // as the message.
                        this.SetBubbleEvent(false, ((IUDOBean)parameter).ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", new object[]
                    {
                        ex.Message
                    });
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The values are read from the form and then written back through the
                    // document.
                    IItemPropertyGroup parameter = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itt_UDO_ItemPropertyGroup) as IItemPropertyGroup;
                    ((UIUDOBean)parameter).LoadFromForm(form);
                    ((UIUDOBean)parameter).LoadToForm(form);
                    // Writing values can leave the form looking changed, so it is reset to OK
                    // mode. View mode is left as it is.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", new object[]
                    {
                        ex.Message
                    });
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses an exact, case-sensitive match, so every other form type is not handled
                // here.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
