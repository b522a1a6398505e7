/*
 * Two enums for order files. WebOrdInterface chooses between Mail and AI. OrderFieldNames lists
 * the 105 fields of an order record with no explicit values, so each member's integer value is its
 * zero-based position. Blank members keep that numbering fixed.
 */
namespace CyroNor.WebOrd.Requests.Orders
{
    public enum WebOrdInterface
    {
        /// <summary>
        /// Mail is 0 and AI is 1.
        /// </summary>
        Mail,
        AI
    }

    public enum OrderFieldNames
    {
        OurVatNumber,
        OurCap,
        CustomerVatNumber,
        CustomerCap,
        CustomerName,
        Type,
        PurchaseOrderDocumentNumber,
        PurchaseOrderRowNumber,
        PurchaseOrderDocumentDate,
        PurchaseOrderDeliveryDate,
        PurchaseOrderRequestReference,
        ProductGroupCode,
        ProductCode,
        /// <summary>
        /// Blank1 to Blank18 keep their slots; removing or moving any of them shifts the value of
        /// every later member, such as DestinationCode, which is 90 now.
        /// </summary>
        Blank1,
        FluteDefinitionCode,
        OuterlinerCode1,
        OuterlinerCode2,
        Blank2,
        Flute1Code1,
        Flute1Code2,
        Blank3,
        Innerliner1Code1,
        Innerliner1Code2,
        Blank4,
        Flute2Code1,
        Flute2Code2,
        Blank5,
        Innerliner2Code1,
        Innerliner2Code2,
        Blank6,
        Flute3Code1,
        Flute3Code2,
        Blank7,
        Innerliner3Code1,
        Innerliner3Code2,
        Blank8,
        Blank9,
        SheetWidth,
        SheetLength,
        IsScored,
        QuantityMeasureUnit,
        Quantity,
        PriceMeasureUnit,
        CurrencyCode,
        /// <summary>
        /// The price is split into two fields, PriceIntPart at 44 and PriceDecimalPart at 45.
        /// </summary>
        PriceIntPart,
        PriceDecimalPart,
        Blank10,
        Blank11,
        /// <summary>
        /// Twenty Value and Type pairs follow in order, so the nth score value is 48 + 2(n−1) and
        /// its type is one higher; for example, Score20Value is 86 and Score20Type is 87.
        /// </summary>
        Score1Value,
        Score1Type,
        Score2Value,
        Score2Type,
        Score3Value,
        Score3Type,
        Score4Value,
        Score4Type,
        Score5Value,
        Score5Type,
        Score6Value,
        Score6Type,
        Score7Value,
        Score7Type,
        Score8Value,
        Score8Type,
        Score9Value,
        Score9Type,
        Score10Value,
        Score10Type,
        Score11Value,
        Score11Type,
        Score12Value,
        Score12Type,
        Score13Value,
        Score13Type,
        Score14Value,
        Score14Type,
        Score15Value,
        Score15Type,
        Score16Value,
        Score16Type,
        Score17Value,
        Score17Type,
        Score18Value,
        Score18Type,
        Score19Value,
        Score19Type,
        Score20Value,
        Score20Type,
        Blank12,
        Blank13,
        DestinationCode,
        DestinationDescription,
        DestinationAddress,
        DestinationCity,
        Blank14,
        Blank15,
        Blank16,
        Blank17,
        Blank18,
        FSCCert,
        Note1,
        Note2,
        Note3,
        Note4,
        /// <summary>
        /// As the last of the 105 members, Note5 has the value 104.
        /// </summary>
        Note5
    }
}
