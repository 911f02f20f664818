/*
 * Five "before" event overrides for the print parameters dialog run one pattern: log the entry at
 * debug, log the return inside a try, and on an exception log a warning and rethrow it. None of
 * them acts on the event, so itemEvent, though passed by ref, reaches the caller unchanged. They
 * share only the logger and the level flags inherited from ApplicationItemEvent, and they need no
 * call order among themselves.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using System;

    using CylaLia.Core.UI.Events;

    /// <summary>
    /// Event handlers suite for a print parameters dialog window.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before a matrix loads and only traces the call.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag check comes first so the interpolated message, which calls the event's
            // ToString, is built only when debug output is on.
            if (this.IsDebugEnabled)
                this.Logger.Debug($"{nameof(this.OnMatrixLoadBefore)} (FormUID = {FormUID}, {nameof(itemEvent)} = {itemEvent})");

            // The try holds only the return trace, so the catch below sees just a failure raised
            // while writing that trace.
            try
            {
                if (this.IsDebugEnabled)
                    this.Logger.Debug($"{nameof(this.OnMatrixLoadBefore)} - return");
            }
            catch (Exception ex)
            {
                // The warning repeats the call's arguments so the failing event can be identified
                // without the debug entry.
                if (this.IsWarnEnabled)
                    this.Logger.Warn($"{nameof(this.OnMatrixLoadBefore)} (FormUID = {FormUID}, {nameof(itemEvent)} = {itemEvent})", ex);

                // A bare throw keeps the original stack trace, and the caller still receives the
                // exception after it has been logged.
                throw;
            }
        }

        /// <summary>
        /// Same trace-only pattern as the matrix handler, run before the data source loads.
        /// </summary>
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (this.IsDebugEnabled)
                this.Logger.Debug($"{nameof(this.OnDataSourceLoadBefore)} (FormUID = {FormUID}, {nameof(itemEvent)} = {itemEvent})");

            try
            {
                if (this.IsDebugEnabled)
                    this.Logger.Debug($"{nameof(this.OnDataSourceLoadBefore)} - return");
            }
            catch (Exception ex)
            {
                if (this.IsWarnEnabled)
                    this.Logger.Warn($"{nameof(this.OnDataSourceLoadBefore)} (FormUID = {FormUID}, {nameof(itemEvent)} = {itemEvent})", ex);

                throw;
            }
        }

        /// <summary>
        /// Same trace-only pattern, run before the form loads.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (this.IsDebugEnabled)
                this.Logger.Debug($"{nameof(this.OnFormLoadBefore)} (FormUID = {FormUID}, {nameof(itemEvent)} = {itemEvent})");

            try
            {
                if (this.IsDebugEnabled)
                    this.Logger.Debug($"{nameof(this.OnFormLoadBefore)} - return");
            }
            catch (Exception ex)
            {
                if (this.IsWarnEnabled)
                    this.Logger.Warn($"{nameof(this.OnFormLoadBefore)} (FormUID = {FormUID}, {nameof(itemEvent)} = {itemEvent})", ex);

                throw;
            }
        }

        /// <summary>
        /// Same trace-only pattern, run before the form unloads.
        /// </summary>
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (this.IsDebugEnabled)
                this.Logger.Debug($"{nameof(this.OnFormUnLoadBefore)} (FormUID = {FormUID}, {nameof(itemEvent)} = {itemEvent})");

            try
            {
                if (this.IsDebugEnabled)
                    this.Logger.Debug($"{nameof(this.OnFormUnLoadBefore)} - return");
            }
            catch (Exception ex)
            {
                if (this.IsWarnEnabled)
                    this.Logger.Warn($"{nameof(this.OnFormUnLoadBefore)} (FormUID = {FormUID}, {nameof(itemEvent)} = {itemEvent})", ex);

                throw;
            }
        }

        /// <summary>
        /// Same trace-only pattern, run before the form is activated.
        /// </summary>
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (this.IsDebugEnabled)
                this.Logger.Debug($"{nameof(this.OnFormActivateBefore)} (FormUID = {FormUID}, {nameof(itemEvent)} = {itemEvent})");

            try
            {
                if (this.IsDebugEnabled)
                    this.Logger.Debug($"{nameof(this.OnFormActivateBefore)} - return");
            }
            catch (Exception ex)
            {
                if (this.IsWarnEnabled)
                    this.Logger.Warn($"{nameof(this.OnFormActivateBefore)} (FormUID = {FormUID}, {nameof(itemEvent)} = {itemEvent})", ex);

                throw;
            }
        }
    }
}
