/*
 * Binds the maintenance trade record to UDO DORBEFEN_Trade over header table DORBEFEN_OTRD and
 * exposes its rate and qualification lines. The constructor creates one Rates and one
 * Qualifications collection over this bean and passes each to RegisterChild under the name of the
 * property that returns it. Header and line fields alike are read and written through the
 * inherited Get and Set, and each collection class adds only its table name.
 */
using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade
{
    [UDOObject(ObjectTypes.Trade, ObjectTypes.TradeUDO, ObjectTypes.TradeID, ObjectTypes.DORBEFEN_OTRD)]
    public class Trade : UDOBean, ITrade
    {
        private readonly Rates rates;
        private readonly Qualifications qualifications;

        public Trade(string token) : base(token)
        {
            // RegisterChild's return value is kept in the readonly field, and that same object is
            // what the Rates and Qualifications properties hand out.
            rates = RegisterChild(new Rates(this), "Rates");
            qualifications = RegisterChild(new Qualifications(this), "Qualifications");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Trade"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OTRD"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_Class { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Read from its screen with what was typed into its lines: the screen's handlers reload the trade from the form after a
        /// pick or a choice in a line, to keep what the user has not saved yet.
        /// </summary>
        void UIUDOBean.LoadFromForm(SAPbouiCOM.Form form)
        {
            // Passes true to the inherited two-argument overload. Because this is an explicit
            // interface member, the one-argument form can only be reached through a UIUDOBean or
            // ITrade reference.
            LoadFromForm(form, true);
        }

        public IRate Rates
        {
            get { return rates; }
        }

        public IQualification Qualifications
        {
            get { return qualifications; }
        }
    }

    /// <summary>
    /// One object is both the enumerable of rate lines and the accessor of a line's fields, all
    /// through the ChildBeans base; the master bean passed in is the owning Trade.
    /// </summary>
    public class Rates : ChildBeans<IRate>, IRate
    {
        public Rates(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TRD1"; }
        }

        public string U_TypeOfHours { get { return Get<string>(); } set { Set(value); } }
        public string U_Department { get { return Get<string>(); } set { Set(value); } }
        public double U_HourlyRate { get { return Get<double>(); } set { Set(value); } }
        public string U_Currency { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_StartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_EndDate { get { return Get<DateTime>(); } set { Set(value); } }
    }

    /// <summary>
    /// Same pattern as Rates, over DORBEFEN_TRD2. U_Description and U_Class here are line fields,
    /// separate from the trade header's fields of the same names.
    /// </summary>
    public class Qualifications : ChildBeans<IQualification>, IQualification
    {
        public Qualifications(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_TRD2"; }
        }

        public string U_QualificationCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_Class { get { return Get<string>(); } set { Set(value); } }
    }
}
