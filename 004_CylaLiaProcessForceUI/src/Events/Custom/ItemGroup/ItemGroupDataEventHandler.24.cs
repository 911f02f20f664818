/*
 * Runs item group business rules around data events on the DORBEFEN_OIGroup form. Each handler
 * takes the active form, builds a fresh item group document from the factory and has it read the
 * form's current values. It then calls a stage-specific check or form update. A failed check or an
 * exception cancels the operation through SetBubbleEvent. No state is kept between events, since
 * every handler creates its own document.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.ProcessForce.UI.Events.Custom.ItemGroup;

using SAPbouiCOM;

using static CylaLia.Core.UI.Tools.StatusBarTools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
  /// <summary>
  /// Registers this handler for the DORBEFEN_OIGroup form type; HandleEvent below filters on the same
  /// string, so the two must be changed together.
  /// </summary>
  [EnableEvent("DORBEFEN_OIGroup")]
  internal class ItemGroupDataEventHandler : ApplicationDataEvent
  {
    public ItemGroupDataEventHandler() : base()
    {
    }

    /// <summary>
    /// Before an add, a false result from LoadToFormBeforeAdd cancels the add and shows the
    /// document's ErrorDescription; a true result lets it proceed.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        var form = ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          // Freezing stops redraw while the document reads and writes form fields; the finally
          // block unfreezes the form even when a step throws, so it is never left frozen.
          form.Freeze(true);

          // A new empty document is built on every event, so values from an earlier add cannot
          // leak into this one.
          var itemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;

          (itemGroup as UIUDOBean).LoadFromForm(form, true);

          if (!(itemGroup as UIUDOBean).LoadToFormBeforeAdd(form))
            SetBubbleEvent(false, itemGroup.ErrorDescription);
          else
          {
            SetBubbleEvent(true);
          }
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
      catch (Exception e)
      {
        throw;
      }
    }

    /// <summary>
    /// After a successful add, the GroupName user data source is cleared so the next entry starts
    /// empty.
    /// </summary>
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";

      }
      catch (Exception e)
      {
        throw;
      }
    }

    /// <summary>
    /// Before an update, this follows the same steps as the add check but calls
    /// LoadToFormBeforeUpdate.
    /// </summary>
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        var form = ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          form.Freeze(true);

          var itemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;

          (itemGroup as UIUDOBean).LoadFromForm(form, true);

          if (!(itemGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
            SetBubbleEvent(false, itemGroup.ErrorDescription);
          else
          {
            SetBubbleEvent(true);
          }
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
      catch (Exception e)
      {
        throw;
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
      }
      catch (Exception e)
      {
        throw;
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        var form = ConnectionHolder.Application.Forms.ActiveForm;
        // The document is created before the inner try, so a factory failure here goes to the
        // outer catch rather than cancelling the event.
        var itemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;

        try
        {
          form.Freeze(true);

          (itemGroup as UIUDOBean).LoadFromForm(form);

          // A delete is blocked only when CanDelete returns false; otherwise this method sets no
          // bubble value.
          if (!itemGroup.CanDelete())
          {
            DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
            SetBubbleEvent(false, itemGroup.ErrorDescription);
          }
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
      catch (Exception e)
      {
        throw;
      }
    }

    /// <summary>
    /// After a record loads, the document reads the form and then writes its derived values back
    /// through LoadToFormAfterLoad.
    /// </summary>
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          form.Freeze(true);
          var itemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;

          (itemGroup as UIUDOBean).LoadFromForm(form);
          (itemGroup as UIUDOBean).LoadToFormAfterLoad(form);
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
      catch (Exception e)
      {
        throw;
      }
    }

    /// <summary>
    /// String.Equals is ordinal and case-sensitive, so only an exact FormTypeEx match reaches these
    /// handlers.
    /// </summary>
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
  }
}
