/*
 * Maps the forecast UDO DORBEFEN_Forecast: header fields of DORBEFEN_OMFC and a collection of rows
 * in DORBEFEN_MFC1, each field read and written through the bean's Get and Set. The constructor
 * creates the rows child once and registers it as Rows, and the Rows property returns that same
 * instance for the bean's whole life.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.MRP.Forecast
{
    [UDOObject(ObjectTypes.Forecast, ObjectTypes.DORBEFEN_OFCT, ObjectTypes.otForecast)]
    public class Forecast : UDOBean, IForecast
    {
        private readonly ForecastRows rows;

        public Forecast(string token) : base(token)
        {
            rows = RegisterChild(new ForecastRows(this), "Rows");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Forecast"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OMFC"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ForecastCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ForecastName { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_StartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_EndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_OwnerCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_View is read as a ViewType. Weekly, Monthly, vtDay and vtMonth are aliases with the
        /// same values as Week, Month and Day, so a check against either name gives the same
        /// answer.
        /// </summary>
        public ViewType U_View { get { return Get<ViewType>(); } set { Set(value); } }

        public IForecastRows Rows
        {
            get { return rows; }
        }
    }

    public class ForecastRows : ChildBeans<IForecastRows>, IForecastRows
    {
        public ForecastRows(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MFC1"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BranchCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Each row has its own date, separate from the header's U_StartDate and U_EndDate range.
        /// </summary>
        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
    }
}
