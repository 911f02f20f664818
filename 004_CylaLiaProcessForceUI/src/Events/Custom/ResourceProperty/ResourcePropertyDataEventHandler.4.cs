/*
 * Runs validation and write-back for the resource property form around SAP Business One data
 * events (add, update, delete, load), acting only on forms whose type HandleEvent accepts. Each
 * handler creates a resource property document through UdoFactoryClass and fills it from the form
 * with LoadFromForm. The "before" handlers then report through SetBubbleEvent whether the action
 * may go on, and the "after" handlers write the document's state back to the form. Update-before
 * stores its document in the class member resourcePropUdo, which update-after then reads, so
 * update-after depends on update-before having run first.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {
        public ResourcePropertyDataEventHandler()
        {
        }
        /// <summary>
        /// Works on a local document, so nothing from the add is kept for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                var resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_Property) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);

                try
                {
                    // The result passed to SetBubbleEvent decides whether the add goes on. If this
                    // call throws, the error goes to the status bar and the add is cancelled.
                    SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                // Unlike add and load, this assigns the class member rather than a local, so the
                // same instance reaches OnFormDataUpdateAfter.
                resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_Property) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);

                try
                {
                    // Same rule as for add: the result decides whether the update goes on, and an
                    // exception is shown in the status bar and cancels the update.
                    SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }

            }
            catch(Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reads the active form rather than businessObjectInfo.CurrentForm. It reuses the
                // document filled in update-before and passes it ActionSuccess before writing it
                // back to the form.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                (resourcePropUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (resourcePropUdo as UIUDOBean).LoadToForm(form);

                try
                {
                    // Marks the form through the user data source "Load". Item throws when that
                    // source does not exist yet.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }catch
                {
                    // Covers the first update on this form: the source is created as a short
                    // number of length 5 and then set. Creation has to come before the Value
                    // assignment.
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                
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
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                IResourceProperty resourceProperyEntity = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_Property);
                try
                {
                    // The form stays frozen while the document reads from it. The finally block
                    // unfreezes it even when LoadFromForm or CanDelete throws.
                    form.Freeze(true);
                    (resourceProperyEntity as UIUDOBean).LoadFromForm(form);
                    // A false result from CanDelete cancels the delete and shows the document's
                    // ErrorDescription. An exception cancels it too, showing its own message.
                    if (!(resourceProperyEntity as IUDOBean).CanDelete())
                        SetBubbleEvent(false, (resourceProperyEntity as IUDOBean).ErrorDescription);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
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
                var form = businessObjectInfo.CurrentForm;
                var resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_Property) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);

                (resourcePropUdo as UIUDOBean).LoadToForm(form);
                // View mode is left as it is. In every other mode the form is set to OK mode after
                // the values have been written back.
                if(form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    if (!(resourcePropUdo as IUDOBean).CanDelete())
                    {
                        // The mode mask 1 selects OK mode: when CanDelete is false, rscCodBox is
                        // locked in that mode. Otherwise it is made editable there.
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    }
                    else
                    {
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                    }
                }   
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Must match the form type named in the EnableEvent attribute, or none of the handlers
            // above run for that form.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
        }
    }
}
