namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrderSeriesConfiguration
{
    // The table's name, which no file gives: a judgement after the class (the manufacturing order series
    // configuration, "O" and three letters as the add-on's master data tables are named); its object code is the
    // type of the screen that edits it (the series configuration screen, DORBEFEN_SrsConf), which the screen's
    // manager (005 API.Tools.SeriesConfiguration) reads and writes.
    partial class ManufacturingOrderSeriesConfigurationTable
    {
        protected override string TableName => "DORBEFEN_OMSC";

        protected override string ObjectCode => "DORBEFEN_SrsConf";
    }
}
