    /*
     * Stops the menu commands "5922" and "5923" on forms registered under "65211" when the form's
     * OWOR data source has a nonzero U_MnfOrdDocEntry. In that case it shows an error on the
     * status bar and cancels the event through SetBubbleEvent(false). Other menu IDs pass through
     * untouched.
     */
    #region Usings

    using System;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;

    #endregion

    namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
    {
        [EnableEvent("65211")]
        internal class ProductionOrderContextMenuEventHandler: ApplicationContextMenuEvent
        {
            #region Public Methods

            public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
            {
                try
                {
                    if (menuEvent.MenuUID == "5922" ||
                        menuEvent.MenuUID == "5923")
                    {
                        var source = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                        // Only row 0 is read, and the value is trimmed so that padding does not
                        // count as content.
                        var reconcilationDocEntry = source.GetValue("U_MnfOrdDocEntry", 0).Trim();
                        try
                        {
                            // An empty value or "0" means no link is set, so the menu action is
                            // allowed to continue.
                            if (!string.IsNullOrEmpty(reconcilationDocEntry) && reconcilationDocEntry != "0")
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                                SetBubbleEvent(false);
                            }
                        }
                        finally
                        {
                            // The release sits in finally so the COM data source is freed even if
                            // reading it or showing the message throws.
                            Memory.ReleaseComObject(source);
                        }
                    }
                }

                catch (Exception ex)
                {
                    throw;
                }
            }

            #endregion
        }
    }
