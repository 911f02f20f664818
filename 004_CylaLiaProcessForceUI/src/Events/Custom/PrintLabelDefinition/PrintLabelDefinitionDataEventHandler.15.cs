    /*
     * Checks and syncs print label definition forms around SAP Business One data events. Before an
     * add, update or delete, each handler builds a print label definition document from the
     * factory and loads it from the form. If the document's check fails or anything throws, the
     * handler shows a localized status bar error and vetoes the event. After a load or an update,
     * the document is written back to the form. The two update handlers share tempForm and
     * tempUdo, so OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run first for the
     * same form, and HandleEvent limits all handling to one form type.
     */
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
    using SAPbouiCOM;
    using System;

    namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
    {
        partial class PrintLabelDefinitionDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
        {
            public PrintLabelDefinitionDataEventHandler()
                : base()
            {
            }

            public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
            {
                try
                {
                    // The form is read outside the inner try, so a failure getting it skips the
                    // freeze and is rethrown rather than shown on the status bar.
                    Form tempForm = businessObjectInfo.CurrentForm;

                    try
                    {
                        // Freezing stops the form redrawing while the document reads and writes
                        // its fields; the finally unfreezes it on every path through the inner
                        // try.
                        tempForm.Freeze(true);
                        // A fresh document is built for each event; if the factory result is not
                        // an IPrintLabelDefinition, tempUdo is null and the next line throws,
                        // which the catch below turns into an add error and a veto.
                        IPrintLabelDefinition tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptPFPrintLabelDefinitionDocument) as IPrintLabelDefinition;
                        (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                        // LoadToFormBeforeAdd returns false when the document rejects the form
                        // data, and its ErrorDescription then becomes the message argument.
                        if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new Object[] { (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).ErrorDescription });
                            // Clearing the bubble flag cancels the pending add, so the rejected
                            // data is not saved.
                            SetBubbleEvent(false);
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Any exception also vetoes the add, with the exception message shown in
                        // place of the document's description.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new Object[] { e.Message });
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        tempForm.Freeze(false);
                    }

                }
                catch (System.Exception)
                {
                    // Rethrows unchanged, so only failures outside the inner try, such as reading
                    // the form or unfreezing it in the finally, reach the caller.
                    throw;
                }
            }

            public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
            {
                try
                {
                }
                catch (System.Exception)
                {
                    throw;
                }
            }

            public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
            {
                try
                {
                    try
                    {
                        // Stored in shared fields rather than locals so OnFormDataUpdateAfter can
                        // reuse the same form and document; unlike add and delete, the form is not
                        // frozen here.
                        tempForm = businessObjectInfo.CurrentForm;
                        tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptPFPrintLabelDefinitionDocument) as IPrintLabelDefinition;
                        (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                        if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new Object[] { (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).ErrorDescription });
                            SetBubbleEvent(false);
                        }
                    }
                    catch (System.Exception e)
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new Object[] { e.Message });
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception)
                {
                    throw;
                }
            }

            public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
            {
                try
                {
                    try
                    {
                        // Any failure of Add is ignored so the reload below still runs, for
                        // example when an earlier update on this form already added the source.
                        tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch (Exception) { }

                    try
                    {
                        (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);

                        // The form is unfreezes on success and also on the catch path before the
                        // error is shown; after an update the error is only reported and nothing
                        // is vetoed.
                        tempForm.Freeze(false);
                    }
                    catch (System.Exception e)
                    {
                        tempForm.Freeze(false);
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new Object[] { e.Message });
                    }
                    try
                    {
                        // Set only after the reload has been tried; a failure here is ignored as
                        // well.
                        tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch (Exception) { }
                }
                catch (System.Exception)
                {
                    throw;
                }
            }

            public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
            {
                try
                {
                    Form tempForm = businessObjectInfo.CurrentForm;
                    try
                    {
                        // Same freeze, build and load sequence as the add check, with the finally
                        // below undoing the freeze.
                        tempForm.Freeze(true);
                        IPrintLabelDefinition tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptPFPrintLabelDefinitionDocument) as IPrintLabelDefinition;
                        (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                        // CanDelete is called on the interface itself; false blocks the delete and
                        // shows the document's ErrorDescription.
                        if (!tempUdo.CanDelete())
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new Object[] { tempUdo.ErrorDescription });
                            SetBubbleEvent(false);
                        }
                    }
                    catch (System.Exception e)
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new Object[] { e.Message });
                        // An exception while checking also blocks the delete.
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        tempForm.Freeze(false);
                    }
                }
                catch (System.Exception)
                {
                    throw;
                }
            }

            public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
            {
                try
                {
                    Form tempForm = businessObjectInfo.CurrentForm;

                    try
                    {
                        tempForm.Freeze(true);
                        // The loaded record is read from the form and written straight back, so
                        // the form shows the values as the document loads them.
                        IPrintLabelDefinition tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptPFPrintLabelDefinitionDocument) as IPrintLabelDefinition;
                        (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                        (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                        // OK mode marks the form as unchanged after the writes made by LoadToForm;
                        // if anything fails, the error is only shown, since the load has already
                        // happened.
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                    catch (System.Exception e)
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { e.Message });
                    }
                    finally
                    {
                        tempForm.Freeze(false);
                    }
                }
                catch (System.Exception)
                {
                    throw;
                }
            }

            public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
            {
                try
                {
                    // Only forms of type "DORBEFEN_PrintLblDef" are routed to this handler. All other
                    // forms are ignored.
                    return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
                }
                catch (System.Exception)
                {
                    // Rethrows unchanged, so a failure reading FormTypeEx reaches the caller.
                    throw;
                }
            }
        }
    }
