/*
 * Overrides five form-data callbacks of the ApplicationItemEvent base for the journal entries UDF
 * handler, and each one returns at once without reading or changing its arguments. None of them
 * calls the base method, so any behaviour the base class gives these callbacks does not run for
 * this handler.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.UI.Native;
using CylaLia.ProcessForce.UI.Static;
using CylaLia.ProcessForce.UI.Static.Conditions;
using SAPbouiCOM;
using PostSharp;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Classes.FormUids;
using CylaLia.ProcessForce.Forms.UserForms.Administration.Settings;
using CylaLia.Core.UI.Controls;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
        partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
        {
              /// <summary>
              /// The before-callbacks receive itemEvent by ref, so they could change it, but this
              /// one and the other two before-callbacks return it unchanged.
              /// </summary>
              public override void OnFormDataAddBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
                {
                        return;
                }
              
              public override void OnFormDataDeleteAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
                {
                        return;
                }
              
              public override void OnFormDataDeleteBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
                {
                        return;
                }
              
              /// <summary>
              /// The after-callbacks also take itemEvent by ref and leave it unchanged.
              /// </summary>
              public override void OnFormDataLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
                {
                        return;
                }
              
              public override void OnFormDataLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
                {
                        return;
                }
              
        }
}
