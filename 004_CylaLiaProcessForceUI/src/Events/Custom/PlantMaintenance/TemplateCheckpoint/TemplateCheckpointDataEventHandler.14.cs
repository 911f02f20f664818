/*
 * Handles data events of the template checkpoint form by pairing each add, update and delete with
 * a checkpoint document built from the form. Each before handler stores the current form and a new
 * document in the inherited TemporaryForm and TemporaryUdo fields, freezes the form and loads the
 * document from it. The matching after handler reports the outcome through AfterAdd, AfterUpdate
 * or AfterDelete, then unfreezes and releases that stored form, so each after call relies on its
 * before call having run. Errors in a before handler cancel the operation with the exception
 * message, while errors in after handlers are only registered and displayed.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    internal class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler()
        {
        }

      /// <summary>
      /// On success the form is left frozen and unreleased so that OnFormDataAddAfter can use it;
      /// it unfreezes and releases it in its finally block.
      /// </summary>
      public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
      {
        this.TemporaryForm = businessObjectInfo.CurrentForm;
        this.TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes) 206);
        try
        {
          this.TemporaryForm.Freeze(true);
          this.TemporaryUdo.LoadFromForm(this.TemporaryForm, true);
          this.TemporaryUdo.LoadToFormBeforeAdd(this.TemporaryForm);
          // Passing the document lets the controls be set from its loaded state before the add is
          // committed.
          TemplateCheckpointForm.SetControls(this.TemporaryForm, this.TemporaryUdo, false);
        }
        catch (System.Exception ex)
        {
          // The form is unfrozen and released only on this failure path, and SetBubbleEvent(false,
          // ...) then cancels the add with the exception's message.
          this.TemporaryForm.Freeze(false);
          Memory.ReleaseComObject((object) this.TemporaryForm);
          this.SetBubbleEvent(false, ex.Message);
        }
      }

      public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
      {
        try
        {
          try
          {
            // ActionSuccess is passed through, so the document's after-add step runs whether the
            // add succeeded or not.
            this.TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
          }
          catch (System.Exception ex)
          {
            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
          }
        }
        finally
        {
          // This finally block ends the freeze begun in OnFormDataAddBefore, even when AfterAdd
          // throws.
          this.TemporaryForm.Freeze(false);
          Memory.ReleaseComObject((object) this.TemporaryForm);
        }
      }

      /// <summary>
      /// Mirrors the add path: on success the form stays frozen until OnFormDataUpdateAfter
      /// releases it.
      /// </summary>
      public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
      {
        this.TemporaryForm = businessObjectInfo.CurrentForm;
        this.TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes) 206);
        try
        {
          this.TemporaryForm.Freeze(true);
          this.TemporaryUdo.LoadFromForm(this.TemporaryForm, true);
          this.TemporaryUdo.LoadToFormBeforeUpdate(this.TemporaryForm);
        }
        catch (System.Exception ex)
        {
          this.TemporaryForm.Freeze(false);
          Memory.ReleaseComObject((object) this.TemporaryForm);
          this.SetBubbleEvent(false, ex.Message);
        }
      }

      public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
      {
        try
        {
          try
          {
            this.TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
            // After the update, the document's values are written back into the still-frozen form.
            this.TemporaryUdo.LoadToForm(this.TemporaryForm);
            SAPbouiCOM.DataSources dataSources = this.TemporaryForm.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
            try
            {
              // Item throws when no "Load" user data source exists yet, and the catch below then
              // creates it, so either way the form ends up with Load set to "1".
              SAPbouiCOM.UserDataSource userDataSource1 = userDataSources.Item((object) "Load");
              try
              {
                userDataSource1.ValueEx = "1";
              }
              finally
              {
                Memory.ReleaseComObject((object) userDataSource1);
              }
            }
            catch
            {
              // Created as a short number with size 5 only when the lookup above failed.
              SAPbouiCOM.UserDataSource userDataSource2 = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
              try
              {
                userDataSource2.ValueEx = "1";
              }
              finally
              {
                Memory.ReleaseComObject((object) userDataSource2);
              }
            }
            finally
            {
              // Both data source wrappers are released in this finally block, whether the item was
              // found or had to be added.
              Memory.ReleaseComObject((object) userDataSources);
              Memory.ReleaseComObject((object) dataSources);
            }
          }
          catch (System.Exception ex)
          {
            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
          }
        }
        finally
        {
          this.TemporaryForm.Freeze(false);
          Memory.ReleaseComObject((object) this.TemporaryForm);
        }
      }

      public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
      {
        this.TemporaryForm = businessObjectInfo.CurrentForm;
        this.TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes) 206);
        // Tracks whether the delete was stopped, because the form must be released here only in
        // that case; otherwise OnFormDataDeleteAfter releases it.
        bool cancelled = false;
        try
        {
          this.TemporaryForm.Freeze(true);
          this.TemporaryUdo.LoadFromForm(this.TemporaryForm);
                // A refused delete cancels the event with a translated message that includes the
                // document's Code.
                if (!this.TemporaryUdo.CanDelete())
                {
                  cancelled = true;
                  this.SetBubbleEvent(false, global::CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry",(object) this.TemporaryUdo.Code));
                }
        }
        catch (System.Exception ex)
        {
          cancelled = true;
          this.SetBubbleEvent(false, ex.Message);
        }
        finally
        {
          // Unlike add and update, the form is unfrozen here whatever the outcome, so the after
          // handler unfreezes an already unfrozen form.
          this.TemporaryForm.Freeze(false);
          if (cancelled)
            Memory.ReleaseComObject((object) this.TemporaryForm);
        }
      }

      /// <summary>
      /// Reports the delete result to the document loaded in OnFormDataDeleteBefore, then releases
      /// the stored form.
      /// </summary>
      public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
      {
        try
        {
          try
          {
            this.TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
          }
          catch (System.Exception ex)
          {
            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
          }
        }
        finally
        {
          this.TemporaryForm.Freeze(false);
          Memory.ReleaseComObject((object) this.TemporaryForm);
        }
      }

      /// <summary>
      /// Uses local form and document objects instead of the shared fields, so this handler neither
      /// depends on nor disturbs a pending before/after pair.
      /// </summary>
      public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
      {
        SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
        ITemplateCheckpoint templateCheckpoint = UdoFactoryClass.CreateDocument("", (ObjectTypes) 206);
        try
        {
          currentForm.Freeze(true);
          templateCheckpoint.LoadFromForm(currentForm);
          templateCheckpoint.LoadToFormAfterLoad(currentForm);
          // A form in view mode keeps that mode; any other mode is reset to OK mode after the form
          // is refreshed from the document.
          if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
          TemplateCheckpointForm.SetControls(currentForm, templateCheckpoint, false);
        }
        catch (System.Exception ex)
        {
          ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
        }
        finally
        {
          currentForm.Freeze(false);
          Memory.ReleaseComObject((object) currentForm);
        }
      }

      /// <summary>
      /// Limits this handler to forms whose FormTypeEx equals the type named in the EnableEvent
      /// attribute.
      /// </summary>
      public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
    }
}
