/*
 * Hooks the data events of resource group forms. Before add and before update, it builds a
 * resource group document from the form and lets that document's check decide whether the action
 * goes ahead. Before delete, it cancels when the document says it cannot be deleted. After load,
 * it refreshes the form and locks or unlocks the group code field. Each handler makes a fresh
 * document through the factory and fills it with LoadFromForm before asking it anything, so
 * nothing is kept between events.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using PostSharp.Patterns.Diagnostics;
using UDT = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        public ResourceGroupDataEventHandler() : base()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                UDT.Form form = businessObjectInfo.CurrentForm;
                // If the factory result is not an IResourceGroup, the cast gives null, and the
                // next call throws to the outer catch.
                IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.btResourceGroup)
                    as IResourceGroup;
                resourceGroup.LoadFromForm(form);
                try
                {
                    // The returned flag becomes the bubble flag: true lets the add proceed, false
                    // stops it.
                    SetBubbleEvent(resourceGroup.LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // An exception while validating is reported on the status bar and cancels
                    // the add.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), UDT.BoMessageTime.bmt_Short,
                        UDT.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                // The rethrow keeps the original stack trace, so failures in creating or loading
                // the document reach the caller uncaught.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        { }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                UDT.Form form = businessObjectInfo.CurrentForm;
                IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.btResourceGroup)
                    as IResourceGroup;
                resourceGroup.LoadFromForm(form);
                try
                {
                    // As with add, the document's answer alone decides whether the update
                    // proceeds.
                    SetBubbleEvent(resourceGroup.LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    // As with add, an exception is reported and cancels the update.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), UDT.BoMessageTime.bmt_Short,
                        UDT.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        { }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This reads the active form rather than businessObjectInfo.CurrentForm, unlike
                // the other handlers.
                UDT.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.btResourceGroup);
                try
                {
                    // Freezing stops redraw while the document reads the form; the finally block
                    // unfreezes it on every path, so an exception cannot leave the form frozen.
                    form.Freeze(true);
                    resourceGroup.LoadFromForm(form);
                    if (resourceGroup.CanDelete() == false)
                    {
                        // Cancels the delete and shows the document's own ErrorDescription; when
                        // CanDelete is true, the bubble flag is not touched here.
                        SetBubbleEvent(false, resourceGroup.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while loading or checking also cancels the delete, reporting the
                    // exception text.
                    SetBubbleEvent(false, ex.Message);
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
                IResourceGroup obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.btResourceGroup) 
                    as IResourceGroup;

                obj.LoadFromForm(form);
                // Writes the document back into the form right after reading it, so the form shows
                // the document's view of the data.
                obj.LoadToForm(form);

                // The group code field is editable only while the group can still be deleted, for
                // the form mode given by the mask 1.
                if (obj.CanDelete() == false)
                {
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable,
                        1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable,
                        1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        private bool ResorceGroupUsedInResource(string resourceGroupCode)
        {
            bool toReturn = false;
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_ORSC";
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { "U_RscGrpCode" });

            // The code is bound as the parameter for the single where field, and the using block
            // disposes the recordset before returning.
            using (CTRecordset rs = qm.ExecuteSimpleParameters("", resourceGroupCode))
            {
                if (rs.RecordCount >= 1)
                {
                    toReturn = true;
                }
            }

            return toReturn;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx matches this exact, case-sensitive string are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
}
