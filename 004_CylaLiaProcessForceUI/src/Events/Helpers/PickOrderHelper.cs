/*
 * Reads pick order numbering through the SAP Business One DI API and locates the first required
 * item line with a given management type. GetNextNumber and GetDefaultSeries both query the series
 * defined for the pick order document type, and wrap any failure in a new Exception that keeps the
 * original as its inner exception. GetNextNumber and GetFirstLineNumManagedBy return -1 when
 * nothing matches.
 */
namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    using System;

    using CylaLia.Core.DI.Database;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents;
    using CylaLia.ProcessForce.API.Documents.ProductionOrder;
    using CylaLia.ProcessForce.API.Formulas;
    using CylaLia.ProcessForce.API.Items;
    using CylaLia.ProcessForce.API.Documents.PickOrder;
    using CylaLia.ProcessForce.API.Formulas.Database.PickOrder;
    using CylaLia.Core.DI.Tools;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Queries;
    using PostSharp.Patterns.Diagnostics;
    using LogLevel = PostSharp.Patterns.Diagnostics.LogLevel;
    using ProcessForce.API.Events.Args;
    using CylaLia.Core.DI.Database.UserFields;

    internal partial class PickOrderHelper
    {
        private static SAPbouiCOM.CellPosition availableBatchesActiveCell;
        private static bool AutoAllocateClicked;

        public static int GetNextNumber(int series)
        {
            try
            {
                SAPbobsCOM.SeriesService oSeriesService = (SAPbobsCOM.SeriesService)CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.SeriesService);
                SAPbobsCOM.SeriesCollection oSeriesCollection = (SAPbobsCOM.SeriesCollection)oSeriesService.GetDataInterface(SAPbobsCOM.SeriesServiceDataInterfaces.ssdiSeriesCollection);
                SAPbobsCOM.DocumentTypeParams oDocTypeParam = (SAPbobsCOM.DocumentTypeParams)oSeriesService.GetDataInterface(SAPbobsCOM.SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
                // The document type must be set before GetDocumentSeries, since it selects which
                // document's series collection is returned.
                oDocTypeParam.Document = "DORBEFEN_PickOrder";

                oSeriesCollection = oSeriesService.GetDocumentSeries(oDocTypeParam);

                // Linear scan for the requested series: with series 5 present, its NextNumber is
                // returned; if no entry has series 5, the loop ends and -1 is returned.
                for (int i = 0; i < oSeriesCollection.Count; i++)
                {
                    if (oSeriesCollection.Item(i).Series == series)
                    {
                        return oSeriesCollection.Item(i).NextNumber;
                    }
                }
                return -1;
            }
            catch (Exception ex)
            {
                // Any DI API or casting error surfaces as this single message, with the cause kept
                // as the inner exception.
                throw new Exception("An error occurred while DocNum value was calculating.", ex);
            }
        }

        /// <summary>
        /// Gets the default series.
        /// </summary>
        public static int GetDefaultSeries()
        {
            try
            {
                // The series variable is passed by reference only to satisfy the signature; the
                // method's return value, not this variable, is what callers get.
                int series = 0;
                return DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_PickOrder", ref series);
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred while the default series were obtained.", ex);
            }
        }



        public static int GetNextDocEntry(string token)
        {
            // The token is forwarded unchanged; the next DocEntry comes entirely from the query
            // helper.
            return Query.PickAndPackQueries.GetPickOrderNextDocEntry(token);
        }

        /// <summary>
        /// Gets first line of PickOrder (BOM) lineNum managed by batch (J) or serial (S) for pickAndPack
        /// </summary>
        /// <param name="udo"></param>
        /// <param name="manageType"></param>
        /// <returns>returns -1 if not found</returns>
        public static int GetFirstLineNumManagedBy(IPickOrder udo, string manageType)
        {
            int firstLineNumManagedByBatchOrSerial = -1;

            foreach (IPickOrderRequiredItems child in udo.RequiredItems)
            {
                // Lines with an empty or null item code are skipped before the item's management
                // type is looked up, and the match is plain string equality with manageType.
                if (!string.IsNullOrEmpty(child.U_ItemCode) && ItemUtils.GetItemManageType(string.Empty, child.U_ItemCode) == manageType)
                {
                    // The break keeps the position of the first matching line, so later matches
                    // are ignored.
                    firstLineNumManagedByBatchOrSerial = (child as ChildBeans).CurrentPos;
                    break;
                }
            }

            return firstLineNumManagedByBatchOrSerial;
        }
    }
}
