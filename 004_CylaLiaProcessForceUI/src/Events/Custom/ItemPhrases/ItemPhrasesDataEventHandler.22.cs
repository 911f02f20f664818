/*
 * Runs the data events of forms whose type is "DORBEFEN_OIPhra", using an item phrase document
 * built by the UDO factory. Before add or update, the document reads the form and validates while
 * writing back to it. A failure cancels the event with the document's error text. Before delete,
 * the event is cancelled when the document reports it cannot be deleted. After load and after
 * update, the form is refreshed from the document. Each handler freezes the form while it works
 * and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Objects;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.ProcessForce.Infrastructure;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
  [EnableEvent("DORBEFEN_OIPhra")]
  class ItemPhrasesDataEventHandler : global::CylaLia.Core.UI.Events.ApplicationDataEvent
  {
    public ItemPhrasesDataEventHandler()
    {
    }
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // The form is taken as the application's active form, not looked up by
        // businessObjectInfo.FormUID as in OnFormDataUpdateAfter.
        var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          // Freezing suspends redraw while data moves between form and document; the finally block
          // unfreezes even when a step throws.
          form.Freeze(true);
          var olditemPhrase = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IPhr) as IItemPhrase;
          (olditemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
          // A false result cancels the add and shows the document's ErrorDescription; true lets
          // the add go ahead.
          if ((olditemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form) == false)
            SetBubbleEvent(false, olditemPhrase.ErrorDescription);
          else
            SetBubbleEvent(true);
        }
        catch (Exception ex)
        {
          // Exceptions from the document are turned into a cancelled event with their message
          // instead of propagating.
          SetBubbleEvent(false, ex.Message);
        }
        finally
        {
          form.Freeze(false);
        }
      }
      catch (Exception)
      {
        // Only failures outside the inner try, such as reading the active form, reach this
        // rethrow.
        throw;
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // After a successful add the GroupName user data source of the active form is emptied.
        Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
      }
      catch (Exception)
      {

        throw;
      }
    }
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          form.Freeze(true);
          // Same sequence as the add case, but validation goes through LoadToFormBeforeUpdate.
          var olditemPhrase = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IPhr) as IItemPhrase;
          (olditemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
          if ((olditemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form) == false)
            SetBubbleEvent(false, olditemPhrase.ErrorDescription);
          else
            SetBubbleEvent(true);
        }
        catch (Exception ex)
        {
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
      public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
      {
        try
        {
          // Here the form is found by the event's FormUID rather than taken as the active form.
          var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
          try
          {
            form.Freeze(true);
            // The document is written to the form without first reading it. This try has no catch,
            // so an exception escapes through the outer rethrow instead of cancelling the event.
            var olditemPhrase = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IPhr) as IItemPhrase;
            (olditemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            try
            {
              // Sets the Load user data source to "4". If that fails, the catch adds the source as
              // a short number of size 5 and sets it again; a failure there also escapes.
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

          throw;
        }
      }

      public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
      {
        try
        {
          var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
          var olditemPhrase = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IPhr) as IItemPhrase;
          try
          {
            form.Freeze(true);
            (olditemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            // When CanDelete returns true, SetBubbleEvent is not called, so the delete proceeds
            // unchanged.
            if (olditemPhrase.CanDelete() == false)
            {
              // Shows a status bar message by its resource key before the event is cancelled with
              // the document's own error text.
              Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
              SetBubbleEvent(false, olditemPhrase.ErrorDescription);
            }
          }
          catch (Exception ex)
          {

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
          var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
          try
          {
            form.Freeze(true);
            // Reading the form and then writing back lets the document refresh the fields it
            // derives.
            IItemPhrase oItemPhrase = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IPhr) as IItemPhrase;
            (oItemPhrase as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            (oItemPhrase as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
          }
          catch (Exception ex)
          {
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

      public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
      {
        // Case-sensitive ordinal comparison against the same form type named in the EnableEvent
        // attribute.
        return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
      }
    }
  }
