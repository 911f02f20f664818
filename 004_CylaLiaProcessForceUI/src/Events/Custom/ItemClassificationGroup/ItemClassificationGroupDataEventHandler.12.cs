/*
 * Validates and syncs the item classification group form on add, update, delete and load. Each
 * handler builds a fresh item classification group document from the factory, fills it from the
 * active form, and lets that document decide the outcome, reporting it through SetBubbleEvent. The
 * form is frozen while this runs and unfrozen in a finally block.
 */
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
  using System;

  using CylaLia.Core.Connection;
  using CylaLia.Core.DI.Database;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;
  using CylaLia.ProcessForce.API.Core;
  using CylaLia.ProcessForce.API.Core.Factory;
  using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;

  [EnableEvent("DORBEFEN_ItemClasGrp")]
  internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
  {
    public ItemClassificationGroupDataEventHandler()
    {
    }

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      // The form comes from the application's active form, not from businessObjectInfo, so the
      // handler works on whichever form is active when the event fires.
      var sapForm = ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        // Unfreezing sits in finally, so the form is unfrozen even when loading or validation
        // throws.
        sapForm.Freeze(true);
        // If the factory result is not both IItemClassificationGroup and UIUDOBean, the as casts
        // yield null, the next call throws, and the catch reports that exception's message.
        var classificationGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
        (classificationGroup as UIUDOBean).LoadFromForm(sapForm);
        if (!(classificationGroup as UIUDOBean).LoadToFormBeforeAdd(sapForm))
        {
          // A false result from the before-add step passes false with the document's
          // ErrorDescription.
          SetBubbleEvent(false, classificationGroup.ErrorDescription);
        }
        else
        {
          SetBubbleEvent(true);
        }
      }
      catch (Exception ex)
      {
        SetBubbleEvent(false, ex.Message);
      }
      finally
      {
        sapForm.Freeze(false);
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var sapForm = ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        sapForm.Freeze(true);
        var classificationGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
        (classificationGroup as UIUDOBean).LoadFromForm(sapForm);
        // This follows the add flow, but the check runs through LoadToFormBeforeUpdate.
        if (!(classificationGroup as UIUDOBean).LoadToFormBeforeUpdate(sapForm))
        {
          SetBubbleEvent(false, classificationGroup.ErrorDescription);
        }
        else
        {
          SetBubbleEvent(true);
        }
      }
      catch (Exception ex)
      {
        SetBubbleEvent(false, ex.Message);
      }
      finally
      {
        sapForm.Freeze(false);
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      var sapForm = ConnectionHolder.Application.Forms.ActiveForm;
      var classificationGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
      try
      {
        sapForm.Freeze(true);
        (classificationGroup as UIUDOBean).LoadFromForm(sapForm);
        // SetBubbleEvent is called only when the check fails; the add and update handlers pass
        // true explicitly on success, but this one makes no call.
        if (!classificationGroup.CanDelete())
        {
          SetBubbleEvent(false, classificationGroup.ErrorDescription);
        }
      }
      catch (Exception ex)
      {
        SetBubbleEvent(false, ex.Message);
      }
      finally
      {
        sapForm.Freeze(false);
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      var sapForm = ConnectionHolder.Application.Forms.ActiveForm;
      try
      {
        sapForm.Freeze(true);
        // The document is read from the newly loaded form and then written back to it with
        // LoadToForm.
        var classificationGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
        (classificationGroup as UIUDOBean).LoadFromForm(sapForm);
        (classificationGroup as UIUDOBean).LoadToForm(sapForm);
      }
      catch (Exception ex)
      {
        SetBubbleEvent(false, ex.Message);
      }
      finally
      {
        sapForm.Freeze(false);
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // string.Equals is ordinal and case-sensitive, so only this exact form type is handled.
      return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
    }
  }
}
