-- Views of the ERP database (SQLite), applied after Schema.sql.
-- BOM list: one row per BOM; the quantity per bundle of its last routing step that bundles, the box dimensions as
-- length x width x height.
CREATE VIEW [BomsEditableList] AS
SELECT [Boms].[Id], [Boms].[ProductId],
    (SELECT [BomRoutings].[QuantityPerBundle] FROM [BomRoutings]
     WHERE [BomRoutings].[BomId] = [Boms].[Id] AND [BomRoutings].[IsDeleted] = 0 AND [BomRoutings].[QuantityPerBundle] IS NOT NULL
     ORDER BY [BomRoutings].[Sequence] DESC LIMIT 1) AS [QuantityPerBundle],
    [BomDetails].[BoxLength] || 'x' || [BomDetails].[BoxWidth] || 'x' || [BomDetails].[BoxHeight] AS [BoxDimensions]
FROM [Boms]
LEFT JOIN [BomDetails] ON [BomDetails].[Id] = [Boms].[Id]
WHERE [Boms].[IsDeleted] = 0;

-- Invoice rows list: each row with the customer's reference of the sales order it ships (row, delivery, order row, order).
CREATE VIEW [InvoiceRowsEditableList] AS
SELECT [InvoiceRows].[Id], [Orders].[CustomerReference] AS [OrderCustomerReference]
FROM [InvoiceRows]
LEFT JOIN [ProductTransactionRows] ON [ProductTransactionRows].[Id] = [InvoiceRows].[ProductTransactionRowId]
LEFT JOIN [Deliveries] ON [Deliveries].[Id] = [ProductTransactionRows].[DeliveryId]
LEFT JOIN [SalesOrderRows] ON [SalesOrderRows].[Id] = [Deliveries].[SalesOrderRowId]
LEFT JOIN [Orders] ON [Orders].[Id] = [SalesOrderRows].[SalesOrderId];
