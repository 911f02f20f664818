/*
 * Runs UDO_ItemTextGroup document checks around the data events of item text group forms. Before
 * add, update and delete, each handler builds a fresh document from the factory, fills it from the
 * form and asks it to validate. On failure it passes false and the document's error text to
 * SetBubbleEvent. After update and after load, document values are written back onto the form.
 * Each handler freezes the form while it works and unfreezes it in a finally block.
 */
extern alias API;
using System;
using CylaLia.Core.UI.Events;
using API::CylaLia.ProcessForce.API.Core;
using API::CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.Event_Args;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    /// <summary>
    /// The same form type string is compared in HandleEvent, so keep both in step when renaming.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var application = CylaLia.Core.Connection.ConnectionHolder.Application;
                // Takes the active form rather than the form named by businessObjectInfo.FormUID,
                // which is what OnFormDataUpdateAfter uses.
                SAPbouiCOM.Form form = application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemTextGroup bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ItemTextGroup) as IItemTextGroup;
                    (bean as UIUDOBean).LoadFromForm(form);
                    // A false result from LoadToFormBeforeAdd is reported with the document's
                    // ErrorDescription. A true result explicitly sets the bubble flag to true.
                    if (!(bean as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, bean.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Exceptions from the document are turned into a false bubble carrying the
                    // message, so they do not propagate out of the handler.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Runs even after a failure, so the form is never left frozen by this block.
                    // If ActiveForm was null, this call throws again and that exception reaches
                    // the outer catch.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {

                // Rethrows failures that happen outside the inner try, such as reading the
                // application, getting the active form or the Freeze(false) in the finally.
                throw ;
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                {
                }
            }
            catch (Exception)
            {

                throw ;
            }
        }


        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var application = CylaLia.Core.Connection.ConnectionHolder.Application;
                SAPbouiCOM.Form form = application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemTextGroup bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ItemTextGroup) as IItemTextGroup;
                    (bean as UIUDOBean).LoadFromForm(form);
                    // Same flow as the add handler, but validation goes through
                    // LoadToFormBeforeUpdate.
                    if (!(bean as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, bean.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {

                throw ;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var application = GetApplication();
                SAPbouiCOM.Form form = application.Forms.Item(businessObjectInfo.FormUID);

                // This try has no catch, so any error here is rethrown by the outer catch instead
                // of being reported through SetBubbleEvent.
                try
                {
                    form.Freeze(true);
                    IItemTextGroup debtProcBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ItemTextGroup) as IItemTextGroup;
                    (debtProcBean as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Item throws when no "Load" user data source exists yet. The catch then
                        // adds it as a short number of size 5 and sets the same value, so the
                        // value is set on both paths.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw ;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var application = CylaLia.Core.Connection.ConnectionHolder.Application;
                SAPbouiCOM.Form form = application.Forms.ActiveForm;
                // Created outside the inner try, so a factory failure is rethrown by the outer
                // catch rather than reported as a false bubble.
                IItemTextGroup debtProcBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ItemTextGroup) as IItemTextGroup;
                try
                {
                    form.Freeze(true);
                    (debtProcBean as UIUDOBean).LoadFromForm(form);
                    // When CanDelete returns true, SetBubbleEvent is not called at all, unlike the
                    // add and update handlers, which set true explicitly.
                    if (!debtProcBean.CanDelete())
                        SetBubbleEvent(false, debtProcBean.ErrorDescription);
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {

                throw ;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var application = CylaLia.Core.Connection.ConnectionHolder.Application;
                SAPbouiCOM.Form form = application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // Reads the loaded form into the document and then writes the document back
                    // onto the same form.
                    IItemTextGroup bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ItemTextGroup) as IItemTextGroup;
                    (bean as UIUDOBean).LoadFromForm(form);
                    (bean as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // An exception while loading is reported through SetBubbleEvent even though
                    // this is an after event.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {

                throw ;
            }
            
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type "DORBEFEN_ItemTxtGrp" reach this handler; the
                // comparison is ordinal and case-sensitive.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
            }
            catch (Exception)
            {

                throw ;
            }
        }
    }
}
