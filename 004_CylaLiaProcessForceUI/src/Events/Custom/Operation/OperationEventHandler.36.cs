/*
 * Provides item-event handling for the form registered by the EnableEvent attribute, plus static
 * helpers that fill display-name columns of the form's "PerRes" data table. FillResPropname and
 * FillResWordName each hand a shared tool a code column, a name column and a lookup delegate,
 * GetResourcePropertyName or GetResourceWordName, which asks the technology utilities for the
 * name. OnFormResizeAfter defers to a restore helper and then resizes the form only when it is
 * visible.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Tools;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System;

    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        [LogAspect(AOP.ProcessForce.LogLevel)]
        public static void FillResPropname(Form frm)
        {
            try
            {
                // Source column U_PrpCode feeds GetResourcePropertyName; the result column is
                // PrpName, which has no U_ prefix, unlike the word columns.
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", new DataTableDbDataSourceTools.ReturnValueDelegate(GetResourcePropertyName));
            }
            catch (Exception)
            {
                // A bare throw rethrows the same exception with its stack trace, so callers see
                // the original failure.
                throw;
            }
        }

        [LogAspect(AOP.ProcessForce.LogLevel)]
        public static string GetResourcePropertyName(string propertiesCode)
        {
            string resourcePropertyName;
            try
            {
                // The first argument is always an empty string here; only the code varies.
                resourcePropertyName = ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
            }
            catch (Exception)
            {
                throw;
            }
            return resourcePropertyName;
        }

        [LogAspect(AOP.ProcessForce.LogLevel)]
        public static void FillResWordName(Form frm)
        {
            try
            {
                // Same pattern as FillResPropname, but it maps U_WordCode to U_WordName through
                // GetResourceWordName.
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", new DataTableDbDataSourceTools.ReturnValueDelegate(GetResourceWordName));
            }
            catch (Exception)
            {
                throw;
            }
        }

        [LogAspect(AOP.ProcessForce.LogLevel)]
        public static string GetResourceWordName(string wordCode)
        {
            string wordName;
            try
            {
                wordName = ItemUtils.Technology.GetWordName("", wordCode);
            }
            catch (Exception)
            {
                throw;
            }
            return wordName;
        }

        [LogAspect(AOP.ProcessForce.LogLevel)]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form currentForm;
                // While the restore helper has resize events disabled, the handler returns before
                // touching the form, so neither helper nor resizer runs.
                if (this.formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }
                currentForm = itemEvent.CurrentForm;
                // The restore helper runs before the resizer and gets the event by reference.
                this.formRestoreAdjHelper.OnFormResize(currentForm, ref itemEvent);
                // Hidden forms skip layout resizing.
                if (currentForm.Visible)
                {
                    this.formresizer.Resize(ref currentForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
