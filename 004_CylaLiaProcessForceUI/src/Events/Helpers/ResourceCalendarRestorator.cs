/*
 * Creates resource calendar records for resources that have none. The constructor loads every
 * U_RscCode from @DORBEFEN_ORSC and every U_ResourceCode from @DORBEFEN_ORCL into two lists, so
 * both lists reflect the tables at construction time. Restore subtracts the second list from the
 * first and adds one calendar document per remaining code, reporting progress on the status bar.
 * Query and restore failures are rethrown with a prefixed message.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
  internal class ResourceCalendarRestorator
  {
    private List<string> _resources;
    private List<string> _resourceCalendars;

    public ResourceCalendarRestorator()
    {
      _resources = new List<string>();
      _resourceCalendars = new List<string>();

      InitializeResources();
      InitializeResourceCalendars();
    }

    private void InitializeResources()
    {
      try
      {
        QueryManager qm = new QueryManager();

        qm.SimpleTableName = "@DORBEFEN_ORSC";
        qm.SetSimpleResultFields(new string[] {"U_RscCode"});

        using (CTRecordset cs = qm.ExecuteSimpleParameters(string.Empty))
        {
          int rs = cs.RecordCount;

          // An empty result leaves the list empty. The early return sits inside the using block,
          // so the recordset is still disposed.
          if (rs == 0)
            return;

          for (int i = 0; i < rs; i++)
          {
            _resources.Add(cs.Fields.Item("U_RscCode").Value);

            cs.MoveNext();
          }
        }
      }
      catch (Exception ex)
      {
        throw new Exception($"Resources initialization failure: {ex.Message}", ex);
      }
    }

    private void InitializeResourceCalendars()
    {
      try
      {
        QueryManager qm = new QueryManager();

        qm.SimpleTableName = "@DORBEFEN_ORCL";
        qm.SetSimpleResultFields(new string[] {"U_ResourceCode"});

        using (CTRecordset cs = qm.ExecuteSimpleParameters(string.Empty))
        {
          int rs = cs.RecordCount;

          if (rs == 0)
            return;

          for (int i = 0; i < rs; i++)
          {
            _resourceCalendars.Add(cs.Fields.Item("U_ResourceCode").Value);

            cs.MoveNext();
          }
        }
      }
      catch (Exception ex)
      {
        throw new Exception($"Resource calendars initialization failure: {ex.Message}", ex);
      }
    }
    
    private List<string> GetResourcesToRestore()
    {
      // Works on a copy so the cached resource list stays intact for later calls.
      List<string> resourcesToRestore = new List<string>(_resources);
      
      foreach (string resourceCode in _resourceCalendars)
      {
        // Remove drops only the first match. For example, resources [A, A, B] minus calendars [A]
        // gives [A, B].
        if (resourcesToRestore.Contains(resourceCode))
          resourcesToRestore.Remove(resourceCode); 
      }

      return resourcesToRestore;
    }

    public void Restore()
    {
      try
      {
        List<string> rsToRestore = GetResourcesToRestore();

        if (rsToRestore.Count > 0)
        {
          CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ResourceCalendarRestore_RestoreStarted");

          foreach (string rs in rsToRestore)
          {
            // Each code gets a new document, and only U_ResourceCode is set before Add.
            IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.moResourceCalendar);

            resourceCalendar.U_ResourceCode = rs;

            // Add returning 0 counts as success. A failure is reported and the loop moves on, and
            // the completion count still includes failed codes.
            if (resourceCalendar.Add() == 0)
              StatusBarTools.DisplayMessage("DORBEFEN_ResourceCalendarRestore_Restoring",rs);
            else
              StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendarRestore_RestoringFailure", rs);
          }

          StatusBarTools.DisplayMessage("DORBEFEN_ResourceCalendarRestore_RestoreCompleted", rsToRestore.Count);
        }
        else
        {
          StatusBarTools.DisplayMessage("DORBEFEN_ResourceCalendarRestore_RestoreIsNotNeeded");
        }
      }
      catch (Exception ex)
      {
        throw new Exception($"Resource calendars restoration failure: {ex.Message}", ex);
      }

    }
  }
}
