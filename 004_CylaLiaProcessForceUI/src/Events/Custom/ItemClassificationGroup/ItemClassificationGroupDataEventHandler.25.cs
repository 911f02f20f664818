/*
 * Handles SAP Business One data events for the item classification group form. Each handler builds
 * a new document object from the active form and uses it to check or refill that form. The
 * before-add, before-update and before-delete handlers cancel the event through SetBubbleEvent,
 * passing the document's error text when a check fails or the exception message when something
 * throws. The load-after handler writes the document back into the form. Every handler freezes the
 * active form while it works and unfreezes it in finally.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.UI.Events.DataEvents;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
  [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemClasGrp")]
  internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
  {
    public ItemClassificationGroupDataEventHandler()
      : base()
    {
    }

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      // The form comes from the application's active form, not from businessObjectInfo.
      Form form = global::CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        form.Freeze(true);
        // A new document is built for each event, so no state carries over from earlier events.
        IItemClassificationGroup target = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemClasGrp) as IItemClassificationGroup;
        (target as UIUDOBean).LoadFromForm(form);

        // A false result cancels the add and passes the document's ErrorDescription; otherwise
        // bubbling is set to true explicitly.
        if (!(target as UIUDOBean).LoadToFormBeforeAdd(form))
          base.SetBubbleEvent(false, target.ErrorDescription);
        else
          base.SetBubbleEvent(true);
      }
      catch (System.Exception exception)
      {
        base.SetBubbleEvent(false, exception.Message);
      }
      finally
      {
        form.Freeze(false);
      }
    }
    
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        form.Freeze(true);
        IItemClassificationGroup target = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemClasGrp) as IItemClassificationGroup;

        (target as UIUDOBean).LoadFromForm(form);

        // This mirrors the add path but calls the update check.
        if (!(target as UIUDOBean).LoadToFormBeforeUpdate(form))
          base.SetBubbleEvent(false, target.ErrorDescription);
        else
          base.SetBubbleEvent(true);
      }
      catch (System.Exception exception)
      {
        base.SetBubbleEvent(false, exception.Message);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
      // The document is created before the try block, so an exception here is not turned into a
      // cancelled event.
      IItemClassificationGroup target = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemClasGrp) as IItemClassificationGroup;
      try
      {
        form.Freeze(true);
        (target as UIUDOBean).LoadFromForm(form);

        // Only a failed CanDelete cancels the delete; on success SetBubbleEvent is not called at
        // all.
        if (!target.CanDelete())
          base.SetBubbleEvent(false, target.ErrorDescription);
      }
      catch (System.Exception exception)
      {
        base.SetBubbleEvent(false, exception.Message);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        form.Freeze(true);
        IItemClassificationGroup target = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemClasGrp) as IItemClassificationGroup;

        (target as UIUDOBean).LoadFromForm(form);

        (target as UIUDOBean).LoadToForm(form);
      }
      catch (System.Exception exception)
      {
        // An exception after a load still sets bubbling to false with the exception message.
        base.SetBubbleEvent(false, exception.Message);
      }
      finally
      {
        form.Freeze(false);
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Only forms whose FormTypeEx exactly matches this case-sensitive string are handled here.
      return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
    }
  }
}
