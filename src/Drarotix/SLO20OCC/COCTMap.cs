/*
 * Binds COCT properties to 22 CSV columns by position, with a counter that advances after each Map
 * call. Date columns go through DrarotixDateConverter with a yyyyMMdd pattern. Time columns go
 * through DrarotixTimeConverter with HHmmss. In both cases the pattern is handed to the converter
 * as its format option.
 */
using CsvHelper.Configuration;

namespace CyroNor.Drarotix.SLO20OCC
{
    public sealed class COCTMap : ClassMap<COCT>
    {
        public COCTMap()
        {
            var columnIndex = 0;
            Map(m => m.SegmentId).Index(columnIndex++);
            Map(m => m.CustomerCode).Index(columnIndex++);
            Map(m => m.CustomerType).Index(columnIndex++);
            Map(m => m.TransactionType).Index(columnIndex++);
            Map(m => m.DocumentNumber).Index(columnIndex++);
            // yyyyMMdd is a four-digit year, then a two-digit month and a two-digit day, with no
            // separators, giving eight characters in all.
            Map(m => m.DocumentDate).Index(columnIndex++).TypeConverter<DrarotixDateConverter>().TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.IssueDate).Index(columnIndex++).TypeConverter<DrarotixDateConverter>().TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.Priority).Index(columnIndex++);
            Map(m => m.DepositCode).Index(columnIndex++);
            Map(m => m.OrderType).Index(columnIndex++);
            Map(m => m.DeliveryType).Index(columnIndex++);
            Map(m => m.HeaderNotes).Index(columnIndex++);
            Map(m => m.GoodsNature).Index(columnIndex++);
            Map(m => m.RequestDate).Index(columnIndex++).TypeConverter<DrarotixDateConverter>().TypeConverterOption.Format("yyyyMMdd");
            // Each time has its own column right after its date, in HHmmss form (two digits each
            // for hours, minutes and seconds, no separators). The map keeps date and time in
            // separate properties and does not merge them.
            Map(m => m.RequestTime).Index(columnIndex++).TypeConverter<DrarotixTimeConverter>().TypeConverterOption.Format("HHmmss");
            Map(m => m.ElaborationDate).Index(columnIndex++).TypeConverter<DrarotixDateConverter>().TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.ElaborationTime).Index(columnIndex++).TypeConverter<DrarotixTimeConverter>().TypeConverterOption.Format("HHmmss");
            Map(m => m.ClosingDate).Index(columnIndex++).TypeConverter<DrarotixDateConverter>().TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.ClosingTime).Index(columnIndex++).TypeConverter<DrarotixTimeConverter>().TypeConverterOption.Format("HHmmss");
            Map(m => m.DrarotixCode).Index(columnIndex++);
            // OrderYear and OrderProgresive have no converter or format and use the default
            // nullable int conversion.
            Map(m => m.OrderYear).Index(columnIndex++);
            Map(m => m.OrderProgresive).Index(columnIndex++);
        }
    }
}
