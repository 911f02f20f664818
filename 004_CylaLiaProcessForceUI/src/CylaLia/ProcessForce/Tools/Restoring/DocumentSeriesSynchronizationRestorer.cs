/*
 * Recreates the MRP document numbering when the configured production-order and
 * manufacturing-order series fail validation. Restore reads a proposed number range and a period
 * indicator through system queries and builds a name from the current time. It then adds two
 * series with that name and range through the SAP Business One SeriesService, production orders
 * first, then manufacturing orders. Only when both adds succeed are the new series ids written
 * back and the configuration saved. Each failure is reported through ExceptionHandler and ends the
 * run, and success is shown on the status bar.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Queries.SystemQueries;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using System;

namespace CylaLia.ProcessForce.Tools.Restoring
{
    /// <summary>
    /// Carries the proposed first and last document numbers that are given to both new series.
    /// </summary>
    internal class DocumentSeries
    {
        public int InitialNo
        { get; set; }

        public int LastNo
        { get; set; }

        public DocumentSeries(int initNo, int lastNo)
        {
            InitialNo = initNo;
            LastNo = lastNo;
        }
    }

    [Log]
    internal class DocumentSeriesSynchronizationRestorer
    {
        internal static void Restore(string token)
        {
            Configuration configuration = new Configuration(token);
            // If the validator accepts the current pair of series ids, nothing is created and only
            // a status message is shown.
            if (MrpSeriesValidator.ValidateSeries(configuration.MrpManufacturingOrderSeries, configuration.MrpProductionOrderSeries, false))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_DocumentSeriesSynchronization_NoNeedToSynchronize");
            }
            else
            {
                try
                {
                    DocumentSeries documentSeries = GetProposedDocumentSeries();

                    string periodIndicator = GetPeriodIndicator();

                    string seriesName = GetSeriesName();
                    int productionSeries = 0, mrpSeries = 0;
                    try
                    {
                        // A failure whose message contains "overlaps" gets a translated overlap
                        // message, and any other failure shows its raw text. Either way Restore
                        // returns before the configuration is changed.
                        productionSeries = AddSeries(seriesName, "202", periodIndicator, documentSeries);
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.Contains("overlaps"))
                        {
                            ExceptionHandler.RegisterErrorAndDisplay(Translation.GetTranslatedMessage("DORBEFEN_DocumentSeriesSynchronization_SeriesOverlapsError"), true, ex);
                        }
                        else
                        {
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        return;
                    }
                    try
                    {
                        // Uses the same name, period and range as the production series. If this
                        // add fails, the production series already added in the previous step
                        // stays in place and the configuration is left unchanged.
                        mrpSeries = AddSeries(seriesName, "DORBEFEN_ManufacOrd", periodIndicator, documentSeries);
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.Contains("overlaps"))
                        {
                            ExceptionHandler.RegisterErrorAndDisplay(Translation.GetTranslatedMessage("DORBEFEN_DocumentSeriesSynchronization_SeriesOverlapsMorError"), true, ex);
                        }
                        else
                        {
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        return;
                    }
                    // Reached only after both series exist, so the configuration never points at
                    // just one new series.
                    configuration.MrpProductionOrderSeries = productionSeries;
                    configuration.MrpManufacturingOrderSeries = mrpSeries;
                    configuration.UpdateConfiguration();
                }
                catch (Exception ex)
                {
                    // Catches failures from the range and period queries, the name step and the
                    // configuration save, and wraps the message in a translated synchronization
                    // error.
                    ExceptionHandler.RegisterErrorAndDisplay(Translation.GetTranslatedMessage("DORBEFEN_DocumentSeriesSynchronization_SynchronizationError", ex.Message), true, ex);
                    return;
                }
                // Reached only when the restore completed without an exception.
                StatusBarTools.DisplayMessage("DORBEFEN_DocumentSeriesSynchronization_SynchronizationSuccess");
            }
        }

        private static string GetSeriesName()
        {
            DateTime now = DateTime.Now;
            // Multiplies the six time fields and pads the text to at least four characters so the
            // Substring below cannot run short. For example, if the hour, minute or second is 0,
            // the product is 0, the padded text is "0000" and the name becomes "Sync0000".
            string timespan = ((now.Year * now.Month * now.Day * now.Hour * now.Minute * now.Second).ToString()).PadLeft(4, '0');
            return string.Format("Sync{0}", timespan.Substring(timespan.Length - 4, 4));
        }

        private static DocumentSeries GetProposedDocumentSeries()
        {
            BaseSystemQueries baseSystemQueries = new BaseSystemQueries();
            using (CTRecordset rs = baseSystemQueries.GetProposedDocumentSeries(""))
            {
                // An empty result throws, and Restore's outer catch turns it into the
                // synchronization error.
                if (rs.RecordCount == 0)
                {
                    throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_DocumentSeriesSynchronization_RangeCouldNotBeDetermined"));
                }
                // Only the first row's proposed initial and last numbers are used.
                return new DocumentSeries(rs.Fields.Item("ProposedInitNum").Value, rs.Fields.Item("ProposedLastNum").Value);
            }
        }

        private static int AddSeries(string seriesName, string objectId, string periodIndicator, DocumentSeries docSeries)
        {
            // Builds the series through the live company connection held by ConnectionHolder.
            SeriesService seriesService = ConnectionHolder.Company.GetCompanyService().GetBusinessService(ServiceTypes.SeriesService) as SeriesService;
            Series series = seriesService.GetDataInterface(SeriesServiceDataInterfaces.ssdiSeries) as Series;
            series.Name = seriesName;
            series.Document = objectId;
            series.PeriodIndicator = periodIndicator;
            series.GroupCode = BoSeriesGroupEnum.sg_Group1;
            series.InitialNumber = docSeries.InitialNo;
            series.LastNumber = docSeries.LastNo;

            // Returns the numeric id that the service assigns to the newly added series. Restore
            // stores this id in the configuration.
            return seriesService.AddSeries(series).Series;
        }

        private static string GetPeriodIndicator()
        {
            BaseSystemQueries baseSystemQueries = new BaseSystemQueries();
            using (CTRecordset rs = baseSystemQueries.GetPeriodIndicator(""))
            {
                if (rs.RecordCount == 0)
                {
                    throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_DocumentSeriesSynchronization_NoPeriodIndicators"));
                }
                // Takes the Indicator column of the first returned row as the period indicator for
                // both series.
                return rs.Fields.Item("Indicator").Value;
            }
        }
    }
}
