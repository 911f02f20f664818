/*
 * Runs item text group checks and refreshes for SAP Business One form data events on the form type
 * "DORBEFEN_ItemTxtGrp", which is the only type HandleEvent accepts. Before add and update, a new
 * document from UdoFactoryClass is filled from the form, and its own checks decide whether the
 * event goes on or is cancelled with its error text. Before delete, the event is cancelled if the
 * document refuses deletion. After load and after update, document data is written back into the
 * form. Each handler freezes the form while it works and unfreezes it in a finally block.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
  [EnableEvent("DORBEFEN_ItemTxtGrp")]
  class ItemTextGroupDataEventHandler : ApplicationDataEvent
  {
    public ItemTextGroupDataEventHandler()
    {
    }

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // The active form is taken to be the one being added, whereas OnFormDataUpdateAfter looks
        // its form up by FormUID.
        Form form = ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          form.Freeze(true);
          IItemTextGroup itg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
          (itg as UIUDOBean).LoadFromForm(form);
          // A false result cancels the add and shows the document's ErrorDescription. A true
          // result lets the add go ahead.
          if(!(itg as UIUDOBean).LoadToFormBeforeAdd(form))
            this.SetBubbleEvent(false, itg.ErrorDescription);
          else
            this.SetBubbleEvent(true);
        }
        catch(Exception ex)
        {
          // Any failure while reading or checking cancels the add, showing the exception message.
          this.SetBubbleEvent(false, ex.Message);
        }
        finally
        {
          // Unfreezing in finally keeps the form from staying frozen after a failure.
          form.Freeze(false);
        }
      }
      catch(Exception)
      {
        // Only failures outside the inner block reach here, such as getting the active form or
        // unfreezing. They are passed on unchanged.
        throw;
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
      }
      catch(Exception)
      {
        throw;
      }
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          form.Freeze(true);
          IItemTextGroup itg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
          (itg as UIUDOBean).LoadFromForm(form);
          // This mirrors the add check, using the document's update rules instead.
          if(!(itg as UIUDOBean).LoadToFormBeforeUpdate(form))
            this.SetBubbleEvent(false, itg.ErrorDescription);
          else
            this.SetBubbleEvent(true);
        }
        catch(Exception ex)
        {
          this.SetBubbleEvent(false, ex.Message);
        }
        finally
        {
          form.Freeze(false);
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
        Form form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
        try
        {
          form.Freeze(true);
          (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup as UIUDOBean).LoadToForm(form);
          try
          {
            // Item throws when no "Load" data source exists yet. The catch then creates it as a
            // short number of length 5 and sets the same value.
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
      catch(Exception)
      {
        throw;
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = ConnectionHolder.Application.Forms.ActiveForm;
        // The document is created outside the inner try. A factory failure therefore skips
        // freezing and goes to the outer rethrow rather than cancelling the event.
        IItemTextGroup itg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
        try
        {
          form.Freeze(true);
          (itg as UIUDOBean).LoadFromForm(form);
          // On success, bubbling is not set here, so it stays as it was.
          if(!(itg as IUDOBean).CanDelete())
            this.SetBubbleEvent(false, itg.ErrorDescription);
        }
        catch(Exception ex)
        {
          this.SetBubbleEvent(false, ex.Message);
        }
        finally
        {
          form.Freeze(false);
        }
      }
      catch(Exception)
      {
        throw;
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          form.Freeze(true);
          IItemTextGroup itg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
          (itg as UIUDOBean).LoadFromForm(form);
          (itg as UIUDOBean).LoadToForm(form);
        }
        catch(Exception ex)
        {
          this.SetBubbleEvent(false, ex.Message);
        }
        finally
        {
          form.Freeze(false);
        }
      }
      catch(Exception)
      {
        throw;
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // The match is exact and case-sensitive.
      return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
    }
  }
}
