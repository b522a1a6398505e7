-- Schema of the ERP database (SQLite), applied by ErpDatabaseContainer to a new database file.
CREATE TABLE [AdditionalFieldDefinitions] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Description] nvarchar,
    [FieldType] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Name] nvarchar,
    [Sequence] int NOT NULL DEFAULT 0,
    [ShouldSync] bit NOT NULL DEFAULT 0,
    [TableId] int
);
CREATE TABLE [AdditionalFields] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [AdditionalFieldDefinitionId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [RecordId] int NOT NULL DEFAULT 0,
    [Value] nvarchar
);
CREATE TABLE [AddressBookDetails] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [AddressBookId] int,
    [AddressTypeId] int,
    [DocumentTypeId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Value] nvarchar
);
CREATE TABLE [AddressBooks] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CustomerId] int,
    [Name] nvarchar
);
CREATE TABLE [Arrivals] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [DeliveryModeId] int,
    [PurchaseOrderRowId] int
);
CREATE TABLE [Attachments] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [AttachmentTypeId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Name] nvarchar,
    [TableRecordId] int
);
CREATE TABLE [AttachmentTypes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Name] nvarchar
);
CREATE TABLE [AutomaticConsumptions] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [MaxQuantity] decimal(28,10) NOT NULL DEFAULT 0,
    [ProductId] int
);
CREATE TABLE [AvailableHeights] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CombinationHeight] int,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [BackInStockPallets] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [DepositId] int,
    [Managed] bit NOT NULL DEFAULT 0,
    [OutboundProductTransactionRowId] int,
    [PalletId] int,
    [TransactionTypeId] int
);
CREATE TABLE [Banks] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Abi] nvarchar,
    [AccountNumber] nvarchar,
    [Cab] nvarchar,
    [Description] nvarchar,
    [Iban] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [BomComponents] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [BomId] int,
    [BomRoutingId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsLastMachine] bit NOT NULL DEFAULT 0,
    [ProductId] int
);
CREATE TABLE [BomDetails] (
    [Id] int NOT NULL DEFAULT 0,
    [BomStatusId] int,
    [BoxHeight] decimal(28,10),
    [BoxInternalHeight] decimal(28,10),
    [BoxInternalLength] decimal(28,10),
    [BoxInternalWidth] decimal(28,10),
    [BoxLength] decimal(28,10),
    [BoxWidth] decimal(28,10),
    [CertificationId] int,
    [ConaiWeight] decimal(28,10) NOT NULL DEFAULT 0,
    [DeclarationId] int,
    [FefcoBoxId] int,
    [FinishingId] int,
    [GrossM2Unit] decimal(28,10) NOT NULL DEFAULT 0,
    [InksNumber] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsFirstProduction] bit NOT NULL DEFAULT 0,
    [M2Sheet] decimal(28,10) NOT NULL DEFAULT 0,
    [M2Unit] decimal(28,10) NOT NULL DEFAULT 0,
    [PaintsNumber] int,
    [PieceLength] decimal(28,10),
    [PieceWidth] decimal(28,10),
    [ProductId] int,
    [ProductionQualityId] int,
    [ProductionQualityProductId] int,
    [RequestQualityId] int,
    [SheetLength] int NOT NULL DEFAULT 0,
    [SheetWidth] int NOT NULL DEFAULT 0,
    [StandardLabelQuantity] decimal(28,10),
    [StandardLabelType] nvarchar,
    [SubProductId] int,
    PRIMARY KEY ([Id])
);
CREATE TABLE [BomProductPaperTypes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Grammage] decimal(28,10),
    [PaperTypeId] int,
    [ProductId] int
);
CREATE TABLE [BomRoutingMaterials] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [BomRoutingId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [ProductId] int,
    [TypeId] int
);
CREATE TABLE [BomRoutings] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [BomId] int,
    [BundlesPerLayer] int,
    [InsertModeId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsPalletStrapped] bit NOT NULL DEFAULT 0,
    [IsPalletWrapped] bit NOT NULL DEFAULT 0,
    [LayersPerPallet] int,
    [MachineId] int NOT NULL DEFAULT 0,
    [MachineProcessingId] int,
    [NumberIn] int NOT NULL DEFAULT 0,
    [NumberOut] int NOT NULL DEFAULT 0,
    [PalletOverallHeight] decimal(28,10),
    [PalletOverallLength] decimal(28,10),
    [PalletOverallWidth] decimal(28,10),
    [PalletTypeId] int,
    [ProductGroupIdIn] int,
    [ProductGroupIdOut] int,
    [QuantityPerBundle] decimal(28,10),
    [QuantityPerPallet] decimal(28,10),
    [Sequence] int NOT NULL DEFAULT 0,
    [SubcontractorWorkId] int
);
CREATE TABLE [Boms] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [CreatedAt] datetime NOT NULL,
    [CustomerId] int NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [OriginalVersionId] int,
    [ProductId] int NOT NULL DEFAULT 0,
    [Type] int
);
CREATE TABLE [BomsScoreTypes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [BomId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [OrientationId] int,
    [ScoreTypeId] int,
    [Sequence] int,
    [Value] decimal(28,10) NOT NULL DEFAULT 0
);
CREATE TABLE [CarriageTypes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Description] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [Carriers] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Description] nvarchar
);
CREATE TABLE [Certifications] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Description] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Percentage] decimal(28,10),
    [RegistrationCode] nvarchar,
    [TypeId] int
);
CREATE TABLE [Cities] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Name] nvarchar,
    [ProvinceId] int
);
CREATE TABLE [ComboBoxes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Description] nvarchar
);
CREATE TABLE [ComboBoxItems] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ComboBoxId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Name] nvarchar,
    [NameResourceKey] nvarchar,
    [SortIndex] int
);
CREATE TABLE [Commercials] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Description] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [ConaiCodificationPrices] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ConaiCodificationId] int,
    [Date] datetime,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Price] decimal(28,10) NOT NULL DEFAULT 0
);
CREATE TABLE [ConaiCodifications] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar
);
CREATE TABLE [CostCenters] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Description] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [Costs] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar
);
CREATE TABLE [Counters] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ConditionTableFieldId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [NextAvailableNumber] int NOT NULL DEFAULT 0,
    [Padding] int,
    [PaddingChar] nvarchar,
    [Prefix] nvarchar,
    [Suffix] nvarchar,
    [TableFieldValueConditions] nvarchar,
    [TableId] int
);
CREATE TABLE [Countries] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Name] nvarchar
);
CREATE TABLE [Currencies] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Description] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [CustomerDestinations] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CustomerId] int,
    [DestinationId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [Customers] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [AccountingRisk] decimal(28,10) NOT NULL DEFAULT 0,
    [Address] nvarchar,
    [AdvanceAccountingRisk] decimal(28,10) NOT NULL DEFAULT 0,
    [BankId] int,
    [BlockId] int,
    [Cap] nvarchar,
    [CarriageTypeId] int,
    [CityId] int,
    [Code] nvarchar,
    [CommercialId] int,
    [ConaiCeiling] decimal(28,10),
    [CreditLimit] decimal(28,10) NOT NULL DEFAULT 0,
    [CurrencyId] int,
    [CustomerTypeId] int,
    [DeadlineId] int,
    [DefaultOrderTemplateId] int,
    [Discount1] decimal(28,10),
    [Discount2] decimal(28,10),
    [Email] nvarchar,
    [ExpiredAccountingRisk] decimal(28,10) NOT NULL DEFAULT 0,
    [ExternalCode] nvarchar,
    [FiscalCode] nvarchar,
    [HasEnvironmentCost] bit NOT NULL DEFAULT 0,
    [InvoiceCustomerId] int,
    [IsActive] bit NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsExonerated] bit NOT NULL DEFAULT 0,
    [MachineWasteTolerance] decimal(28,10),
    [MachineWasteTolerancePercent] decimal(28,10),
    [MustShipSameProduct] bit NOT NULL DEFAULT 0,
    [Name1] nvarchar,
    [Name2] nvarchar,
    [Name3] nvarchar,
    [OrderAdmissionId] int,
    [OrderConfirmationRuleId] int,
    [PaymentMethodId] int,
    [PendingOrdersRisk] decimal(28,10),
    [PhoneNumber] nvarchar,
    [PriceInDocuments] bit NOT NULL DEFAULT 0,
    [PrivateCode] nvarchar,
    [RateId] int,
    [SalesAgent2Id] int,
    [SalesAgentId] int,
    [ShippedRisk] decimal(28,10) NOT NULL DEFAULT 0,
    [ShouldIgnoreOnStatistics] bit NOT NULL DEFAULT 0,
    [ShouldPrintConaiDetail] bit NOT NULL DEFAULT 0,
    [ShouldPrintQualityOnQuotes] bit NOT NULL DEFAULT 0,
    [StatisticalGroupId] int,
    [StockRisk] decimal(28,10),
    [TransportTypeId] int,
    [VatId] int,
    [VatNumber] nvarchar
);
CREATE TABLE [CustomerSeries] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CustomerId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [SeriesId] int
);
CREATE TABLE [CustomersStatisticalGroups] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Description] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [CyroNorions] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ApplicantUserId] int,
    [CyroNorClass] nvarchar,
    [ErrorMessage] nvarchar,
    [ImportCode] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Processed] bit NOT NULL DEFAULT 0,
    [Read] bit NOT NULL DEFAULT 0,
    [TableRecordId] int NOT NULL DEFAULT 0
);
CREATE TABLE [Deadlines] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Description] nvarchar,
    [ExternalCode] nvarchar,
    [FirstPaymentIn] int,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [Declarations] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Description] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [TypeId] int
);
CREATE TABLE [Deliveries] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CallOffReference] nvarchar,
    [CustomerReference] nvarchar,
    [CustomerReferenceDate] datetime,
    [CustomerReferenceRow] int,
    [DeliveryModeId] int,
    [DestinationId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [OriginalDate] datetime,
    [PlantId] int,
    [Price] decimal(28,10),
    [ProductionOrderRowId] int,
    [SalesAgent2Id] int,
    [SalesAgentId] int,
    [SalesOrderRowId] int,
    [Sequence] int,
    [ShippingDate] datetime NOT NULL,
    [ShippingQuantity] decimal(28,10)
);
CREATE TABLE [DeliveryModes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [IsDefault] bit NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [DeliveryScheduleEntries] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [DeliveryQuantity] decimal(28,10) NOT NULL DEFAULT 0,
    [DeliveryScheduleId] int,
    [IsClosed] bit NOT NULL DEFAULT 0,
    [Period] int NOT NULL DEFAULT 0,
    [ProductId] int,
    [Status] int NOT NULL DEFAULT 0
);
CREATE TABLE [DeliverySchedules] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CustomerId] int,
    [IsCumulative] bit NOT NULL DEFAULT 0
);
CREATE TABLE [DepositLocations] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [DepositId] int NOT NULL DEFAULT 0,
    [Description] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [LocationTypeId] int,
    [MachineId] int
);
CREATE TABLE [Deposits] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Address] nvarchar,
    [Cap] nvarchar,
    [CityId] int,
    [Code] nvarchar,
    [DefaultInboundLocationId] int,
    [DefaultSplitLocationId] int,
    [DepositTypeId] int,
    [Description] nvarchar,
    [ExternalCode] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsUdcHandled] bit NOT NULL DEFAULT 0,
    [QualityDepositId] int
);
CREATE TABLE [Destinations] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Address] nvarchar,
    [Cap] nvarchar,
    [CityId] int,
    [Code] nvarchar,
    [CustomerId] int,
    [ExternalCode] nvarchar,
    [IsActive] bit NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Name1] nvarchar,
    [Name2] nvarchar,
    [Name3] nvarchar,
    [PalletServiceFallBacksToDefault] bit NOT NULL DEFAULT 0
);
CREATE TABLE [Drivers] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [DrivingLicense] nvarchar,
    [Name1] nvarchar
);
CREATE TABLE [EstimateDetails] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [DynamicTableRecordId] int,
    [EstimateId] int,
    [EstimateStructureDetailId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Price] decimal(28,10) NOT NULL DEFAULT 0
);
CREATE TABLE [Estimates] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [BomId] int NOT NULL DEFAULT 0,
    [Date] datetime NOT NULL,
    [Quantity] decimal(28,10) NOT NULL DEFAULT 0
);
CREATE TABLE [EstimateStructureDetails] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CostId] int,
    [TypeId] int
);
CREATE TABLE [ExchangeRates] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CurrencyId] int,
    [Date] datetime,
    [ExchangeRateValue] decimal(28,10) NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [FefcoBoxes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [IsGlued] bit NOT NULL DEFAULT 0
);
CREATE TABLE [Finishings] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar
);
CREATE TABLE [FluteDefinitions] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Flute] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Position] int NOT NULL DEFAULT 0,
    [TakeUpFactor] decimal(28,10) NOT NULL DEFAULT 0
);
CREATE TABLE [HourlyMachineFinalCosts] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [AmortizationCost] decimal(28,10) NOT NULL DEFAULT 0,
    [FixCost] decimal(28,10) NOT NULL DEFAULT 0,
    [MachineId] int,
    [Month] int,
    [VariableCost] decimal(28,10) NOT NULL DEFAULT 0,
    [Year] int
);
CREATE TABLE [InvoiceRows] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [InvoiceId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [ProductId] int,
    [ProductTransactionRowId] int,
    [Quantity] decimal(28,10),
    [RowNumber] int NOT NULL DEFAULT 0,
    [ValuePerUnit] decimal(28,10)
);
CREATE TABLE [Invoices] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CurrencyId] int,
    [CustomerId] int,
    [DepositId] int,
    [DocumentDate] datetime NOT NULL,
    [DocumentNumber] nvarchar,
    [ExpirationDate] datetime,
    [FiscalNumber] nvarchar,
    [PaymentDate] datetime,
    [StateId] int
);
CREATE TABLE [LotMachineWastes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [MachineId] int,
    [Quantity] decimal(28,10),
    [WastePercent] decimal(28,10) NOT NULL DEFAULT 0
);
CREATE TABLE [MachineAdjustments] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [AdjustmentConditionId] int,
    [AdjustmentRelationId] int,
    [AdjustmentRelationValue] nvarchar,
    [AdjustmentValue] nvarchar,
    [AdjustmentValueTypeId] int,
    [FatherMachineAdjustmentId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsProductionAdjustment] bit NOT NULL DEFAULT 0,
    [MachineId] int,
    [MinimumProductionTime] decimal(28,10),
    [Sequence] int
);
CREATE TABLE [MachineProcessings] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar
);
CREATE TABLE [Machines] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [CuttingModeId] int,
    [Description] nvarchar,
    [FirstFreeDate] datetime,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [MachineGroupId] int NOT NULL DEFAULT 0,
    [MachineTypeId] int,
    [MinimumProductionTime] decimal(28,10),
    [SecondFreeDate] datetime,
    [Sequence] int,
    [SetUpTime] decimal(28,10) NOT NULL DEFAULT 0,
    [Speed] decimal(28,10),
    [SpeedMeasureUnitId] int,
    [Waste] decimal(28,10) NOT NULL DEFAULT 0,
    [WastePercent] decimal(28,10) NOT NULL DEFAULT 0
);
CREATE TABLE [MachinesMaterials] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsInputMaterial] bit NOT NULL DEFAULT 0,
    [MachineId] int,
    [MaterialId] int,
    [MovementTreatmentId] int,
    [ProductId] int,
    [ProductionOrderRowId] int,
    [WorkPhaseId] int
);
CREATE TABLE [MachineTypes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [RoleCode] nvarchar
);
CREATE TABLE [Materials] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ProductTypeId] int NOT NULL DEFAULT 0
);
CREATE TABLE [MeasureUnits] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Description] nvarchar,
    [ExternalCode] nvarchar,
    [IsAvailableOnSheetsOrders] bit NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Type] int NOT NULL DEFAULT 0
);
CREATE TABLE [MonthlyValues] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Month] int NOT NULL DEFAULT 0,
    [ProductId] int NOT NULL DEFAULT 0,
    [Quantity] decimal(28,10) NOT NULL DEFAULT 0,
    [Value] real NOT NULL DEFAULT 0,
    [Year] int NOT NULL DEFAULT 0
);
CREATE TABLE [MultiBomComponents] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [BomId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [MultiBomId] int,
    [Ratio] decimal(28,10) NOT NULL DEFAULT 0
);
CREATE TABLE [MultiBoms] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [ProductId] int
);
CREATE TABLE [Notes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [NoteUsageId] int,
    [TableRecordId] int,
    [Text] nvarchar,
    [UsageId] int
);
CREATE TABLE [NoteUsageLinkingRules] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsPrintable] bit NOT NULL DEFAULT 0,
    [LinkedEntityName] nvarchar,
    [NoteUsageId] int NOT NULL DEFAULT 0
);
CREATE TABLE [NoteUsages] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [EntityName] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsPrintable] bit NOT NULL DEFAULT 0,
    [Name] nvarchar
);
CREATE TABLE [Orders] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CreatedAt] datetime NOT NULL,
    [CustomerId] int NOT NULL DEFAULT 0,
    [CustomerReference] nvarchar,
    [CustomerReferenceDate] datetime,
    [CustomerReferenceRow] int,
    [Date] datetime NOT NULL,
    [DocumentNumber] nvarchar,
    [IsConfirmationPrinted] bit NOT NULL DEFAULT 0,
    [IsLocked] bit NOT NULL DEFAULT 0,
    [MultiBomId] int,
    [TypeId] int,
    [UserId] int
);
CREATE TABLE [PalletLocations] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [PalletId] int
);
CREATE TABLE [PalletMovements] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [ProductId] int,
    [ProductTransactionId] int,
    [Quantity] decimal(28,10) NOT NULL DEFAULT 0,
    [SubjectId] int
);
CREATE TABLE [Pallets] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Barcode] nvarchar,
    [CertificationId] int,
    [ConfirmationDateTime] datetime,
    [DepositLocationId] int,
    [ExternalReference] nvarchar,
    [FatherPalletId] int,
    [HasBeenDownloaded] bit NOT NULL DEFAULT 0,
    [HasBeenPrinted] bit NOT NULL DEFAULT 0,
    [InboundProductTransactionRowId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [LinearMeters] decimal(28,10),
    [OutboundProductTransactionRowId] int,
    [PreparationEnd] datetime,
    [PreparationStart] datetime,
    [ProductId] int NOT NULL DEFAULT 0,
    [ProductionDateTime] datetime,
    [ProductionOrderRowId] int,
    [Quantity] decimal(28,10) NOT NULL DEFAULT 0,
    [QuarantineGroupId] int,
    [QuarantineTypeId] int,
    [Sequence] int,
    [Sscc] nvarchar
);
CREATE TABLE [PalletTypeDetails] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [PalletTypeId] int,
    [ProductId] int,
    [Sequence] int
);
CREATE TABLE [PalletTypes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Description1] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsFromSupplier] bit NOT NULL DEFAULT 0,
    [PalletWeight] decimal(28,10)
);
CREATE TABLE [PaperTypeProductRanges] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [PaperTypeId] int NOT NULL DEFAULT 0,
    [ProductId] int NOT NULL DEFAULT 0
);
CREATE TABLE [PaperTypes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ActualGrammage] decimal(28,10) NOT NULL DEFAULT 0,
    [Code] nvarchar,
    [ExternalCode] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [KgM2] decimal(28,10),
    [Sct] decimal(28,10) NOT NULL DEFAULT 0
);
CREATE TABLE [PaymentMethods] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Description] nvarchar,
    [Discount1] decimal(28,10) NOT NULL DEFAULT 0,
    [Discount2] decimal(28,10) NOT NULL DEFAULT 0,
    [ExternalCode] nvarchar,
    [FirstPaymentIn] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [PrintedCustomerBankInformationsId] int,
    [PrintedSupplierBankInformationsId] int
);
CREATE TABLE [Plants] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Address] nvarchar,
    [Cap] nvarchar,
    [CityId] int,
    [Code] nvarchar,
    [ExternalCode] nvarchar,
    [IsDefault] bit NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Name1] nvarchar,
    [Name2] nvarchar
);
CREATE TABLE [ProductCategories] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Description] nvarchar,
    [ExternalCode] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [ProductCustomerReferences] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CustomerId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [ProductId] int,
    [Reference] nvarchar
);
CREATE TABLE [ProductGroups] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [DecimalsNumber] int NOT NULL DEFAULT 0,
    [Description] nvarchar,
    [EnableOrderStatusUnloads] bit NOT NULL DEFAULT 0,
    [ExternalCode] nvarchar,
    [IsUdcHandled] bit NOT NULL DEFAULT 0,
    [MaterialId] int,
    [TreatmentId] int
);
CREATE TABLE [ProductionOrderRowRoutingCombinationStatus] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [BoardGrade] nvarchar,
    [FileName] nvarchar,
    [Flute1Id] int,
    [Flute2Id] int,
    [Flute3Id] int,
    [FluteDefinitionId] int,
    [Innerliner1Id] int,
    [Innerliner2Id] int,
    [Innerliner3Id] int,
    [MachineId] int,
    [MetersProduced] decimal(28,10) NOT NULL DEFAULT 0,
    [MetersScheduled] decimal(28,10),
    [OuterlinerId] int,
    [Outs] int NOT NULL DEFAULT 0,
    [ProductionOrderRowId] int,
    [ProgramNumber] int NOT NULL DEFAULT 0,
    [RollSize] int NOT NULL DEFAULT 0,
    [RunNumber] int NOT NULL DEFAULT 0,
    [Sequence] int,
    [SheetLength] decimal(28,10),
    [SheetWidth] decimal(28,10),
    [SheetsProduced] int NOT NULL DEFAULT 0,
    [SheetsScheduled] int NOT NULL DEFAULT 0,
    [SheetsWaste] int NOT NULL DEFAULT 0,
    [TimeStamp] datetime NOT NULL,
    [VelbeNorRunReference] int NOT NULL DEFAULT 0
);
CREATE TABLE [ProductionOrderRowRoutingProdDatas] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ProductionOrderRowId] int,
    [ProductionOrderRowRoutingStatusId] int
);
CREATE TABLE [ProductionOrderRowRoutings] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [BundlesPerLayer] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsPalletStrapped] bit NOT NULL DEFAULT 0,
    [IsPalletWrapped] bit NOT NULL DEFAULT 0,
    [LayersPerPallet] int,
    [MachineId] int,
    [NumberIn] int NOT NULL DEFAULT 0,
    [NumberOut] int NOT NULL DEFAULT 0,
    [PalletTypeId] int,
    [ProductGroupIdIn] int,
    [ProductGroupIdOut] int,
    [ProductionOrderRowId] int NOT NULL DEFAULT 0,
    [QuantityPerBundle] decimal(28,10),
    [QuantityPerPallet] decimal(28,10),
    [RoutingSequence] int NOT NULL DEFAULT 0,
    [Sequence] int NOT NULL DEFAULT 0
);
CREATE TABLE [ProductionOrderRowRoutingStatus] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [BomRoutingId] int,
    [EndTime] datetime NOT NULL,
    [ExternalEvent1] int NOT NULL DEFAULT 0,
    [ExternalEvent2] int NOT NULL DEFAULT 0,
    [FatherProductionOrderRowRoutingStatusId] int,
    [FileName] nvarchar,
    [FileName1] nvarchar,
    [FileName2] nvarchar,
    [FromStockCurrentValue] decimal(28,10),
    [FromStockQuantity] decimal(28,10),
    [GoodQuantity] decimal(28,10),
    [IsClosure] bit NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsLastMachine] bit NOT NULL DEFAULT 0,
    [IsWaste] bit NOT NULL DEFAULT 0,
    [MachineId] int,
    [NetRunTime] int,
    [NetSetUpTime] int,
    [NumberOut] decimal(28,10),
    [ProductionDataEndTime] datetime,
    [ProductionOrderRowId] int NOT NULL DEFAULT 0,
    [Quantity] decimal(28,10),
    [QuantityDone] decimal(28,10) NOT NULL DEFAULT 0,
    [RouteValue] decimal(28,10),
    [RunTime] int,
    [RunWasteQuantity] decimal(28,10),
    [ScheduleStatus] int,
    [Sequence] int,
    [SetUpTime] int,
    [SetUpWasteQuantity] decimal(28,10),
    [StartRunTime] datetime,
    [StartSetUpTime] datetime,
    [StartTime] datetime NOT NULL,
    [StatusId] int,
    [TimeStamp] datetime NOT NULL,
    [ToStockCurrentValue] decimal(28,10),
    [ToStockQuantity] decimal(28,10),
    [TransactionDate] datetime,
    [WorkPhaseId] int,
    [WorkingshiftId] int
);
CREATE TABLE [ProductionOrderRows] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CustomerReference] nvarchar,
    [DeliveryQuantity] decimal(28,10),
    [Discount1] decimal(28,10) NOT NULL DEFAULT 0,
    [Discount2] decimal(28,10) NOT NULL DEFAULT 0,
    [EstimateId] int,
    [GoodQuantity] decimal(28,10),
    [IdOdp] nvarchar,
    [IndAverageUnitsPerBox] nvarchar,
    [IsClosed] bit NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [JobNumber] int NOT NULL DEFAULT 0,
    [JobRowNumber] int NOT NULL DEFAULT 0,
    [NumberOut] int NOT NULL DEFAULT 0,
    [ProductId] int NOT NULL DEFAULT 0,
    [ProductionDate] datetime NOT NULL,
    [ProductionOrderId] int NOT NULL DEFAULT 0,
    [ProductionOrderRowRoutingsModeId] int,
    [ProductionQuantity] decimal(28,10),
    [QualityId] int,
    [Quantity] decimal(28,10) NOT NULL DEFAULT 0,
    [RequirementQuantity] decimal(28,10),
    [RowNumber] int NOT NULL DEFAULT 0,
    [SheetLength] decimal(28,10),
    [SheetWidth] decimal(28,10),
    [ShouldSync] bit NOT NULL DEFAULT 0,
    [StandardCostPerUnit] decimal(28,10),
    [SuccessorProductionOrderRowId] int
);
CREATE TABLE [ProductPaperTypes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [FluteDefinitionId] int,
    [PaperTypeId] int
);
CREATE TABLE [Products] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [AlternativeMeasureUnitId] int,
    [BigPaperType] nvarchar,
    [CertificationId] int,
    [Code] nvarchar,
    [ConaiId] int,
    [ConaiWeight] decimal(28,10),
    [Description1] nvarchar,
    [Description2] nvarchar,
    [Description3] nvarchar,
    [Dimension1] decimal(28,10),
    [Dimension2] decimal(28,10),
    [Dimension3] decimal(28,10),
    [Grammage] decimal(28,10),
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [MainMeasureUnitId] int NOT NULL DEFAULT 0,
    [MultiBomAssemblyRowProductId] int,
    [ProductCategoryId] int,
    [ProductGroupId] int,
    [ProductStatusId] int,
    [QualityId] int,
    [StandardPriceD] decimal(28,10),
    [VatId] int
);
CREATE TABLE [ProductSheetDetails] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [ProductId] int,
    [QualityId] int,
    [SheetLength] decimal(28,10) NOT NULL DEFAULT 0,
    [SheetWidth] decimal(28,10) NOT NULL DEFAULT 0
);
CREATE TABLE [ProductSheetDetailsScoreTypes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [ProductSheetDetailId] int,
    [ScoreTypeId] int,
    [Sequence] int,
    [Value] decimal(28,10) NOT NULL DEFAULT 0
);
CREATE TABLE [ProductStatus] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDefault] bit NOT NULL DEFAULT 0
);
CREATE TABLE [ProductSupplierReferences] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [ProductId] int,
    [SupplierId] int NOT NULL DEFAULT 0
);
CREATE TABLE [ProductTransactionRowPallets] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [PalletId] int,
    [ProductTransactionRowId] int,
    [Quantity] decimal(28,10) NOT NULL DEFAULT 0
);
CREATE TABLE [ProductTransactionRows] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [AlternativeMeasureUnitId] int,
    [AlternativeQuantity] decimal(28,10) NOT NULL DEFAULT 0,
    [CertificationId] int,
    [ConaiCodificationId] int,
    [ConaiId] int,
    [ConaiWeight] decimal(28,10),
    [CostCenterId] int,
    [CreationDate] datetime,
    [DeclarationId] int,
    [DeliveryId] int,
    [Description1] nvarchar,
    [Description2] nvarchar,
    [Description3] nvarchar,
    [Dimension1] decimal(28,10) NOT NULL DEFAULT 0,
    [Dimension2] decimal(28,10) NOT NULL DEFAULT 0,
    [Dimension3] decimal(28,10),
    [Discount1] decimal(28,10),
    [Discount2] decimal(28,10),
    [DiscountAmount] decimal(28,10),
    [ExchangeRateValue] decimal(28,10),
    [ExchangedInvoiceValuePerUnit] decimal(28,10),
    [ExpirationDate] datetime,
    [ExternalEventId] int,
    [Grammage] decimal(28,10),
    [Input] bit NOT NULL DEFAULT 0,
    [InvoiceMeasureUnitId] int,
    [InvoiceQuantity] decimal(28,10),
    [InvoiceValuePerUnit] decimal(28,10),
    [IsAssembled] bit NOT NULL DEFAULT 0,
    [IsClosed] bit NOT NULL DEFAULT 0,
    [IsClosure] bit NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsPalletMovement] bit NOT NULL DEFAULT 0,
    [IsSuspended] bit NOT NULL DEFAULT 0,
    [LinkedProductId] int,
    [MachineId] int,
    [MainMeasureUnitId] int NOT NULL DEFAULT 0,
    [MainQuantity] decimal(28,10) NOT NULL DEFAULT 0,
    [ManufacturerSupplierId] int,
    [PreExpensePerUnit] decimal(28,10),
    [ProductCategoryId] int,
    [ProductId] int NOT NULL DEFAULT 0,
    [ProductTransactionId] int,
    [ProductionOrderRowId] int,
    [PurchaseOrderRowId] int,
    [RowNumber] int NOT NULL DEFAULT 0,
    [StandardSalesCostPerUnit] decimal(28,10),
    [SupplierLot] nvarchar,
    [UdcNumber] int NOT NULL DEFAULT 0,
    [UpdatedAt] datetime,
    [ValuePerUnit] decimal(28,10),
    [VatId] int
);
CREATE TABLE [ProductTransactions] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CarriageTypeId] int,
    [CarrierId] int,
    [CurrencyId] int,
    [CustomerId] int,
    [DeadlineId] int,
    [DepositId] int NOT NULL DEFAULT 0,
    [DestinationId] int,
    [Discount1] decimal(28,10),
    [Discount2] decimal(28,10),
    [DocumentDate] datetime NOT NULL,
    [DocumentNumber] nvarchar,
    [DriverId] int,
    [ExchangeRateValue] decimal(28,10),
    [HolderDepositId] int,
    [InvoiceCustomerId] int,
    [InvoiceDate] datetime,
    [InvoiceNumber] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IssueDate] datetime,
    [IssueDateTime] datetime,
    [LicensePlate] nvarchar,
    [LinkedProductTransactionId] int,
    [MachineId] int,
    [PaymentDate] datetime,
    [PaymentMethodId] int,
    [PlantId] int,
    [ProductionOrderRowRoutingStatusId] int,
    [SalesAgent2Id] int,
    [SalesAgentId] int,
    [StateId] int,
    [SupplierId] int,
    [TransactionTypeId] int NOT NULL DEFAULT 0,
    [TransportDateTime] datetime,
    [TransportTypeId] int,
    [TripId] int,
    [UserId] int
);
CREATE TABLE [ProductTransactionSyncs] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [ProductTransactionId] int,
    [TimeStamp] datetime NOT NULL,
    [Type] nvarchar
);
CREATE TABLE [Provinces] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Name] nvarchar,
    [RegionId] int
);
CREATE TABLE [PurchaseOrderReasons] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Description] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [PurchaseOrderRows] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [AlternativeMeasureUnitId] int,
    [AlternativeQuantity] decimal(28,10) NOT NULL DEFAULT 0,
    [CertificationId] int,
    [CostCenterId] int,
    [DeclarationId] int,
    [DeliveryDate] datetime NOT NULL,
    [Description1] nvarchar,
    [Description2] nvarchar,
    [Description3] nvarchar,
    [Dimension1] decimal(28,10) NOT NULL DEFAULT 0,
    [Dimension2] decimal(28,10) NOT NULL DEFAULT 0,
    [Dimension3] decimal(28,10),
    [Discount1] decimal(28,10) NOT NULL DEFAULT 0,
    [Discount2] decimal(28,10) NOT NULL DEFAULT 0,
    [DiscountAmount] decimal(28,10),
    [ExchangedInvoiceValuePerUnit] decimal(28,10),
    [Grammage] decimal(28,10),
    [InvoiceMeasureUnitId] int,
    [InvoiceQuantity] decimal(28,10) NOT NULL DEFAULT 0,
    [InvoiceValuePerUnit] decimal(28,10) NOT NULL DEFAULT 0,
    [IsClosed] bit NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [MainMeasureUnitId] int NOT NULL DEFAULT 0,
    [MainQuantity] decimal(28,10) NOT NULL DEFAULT 0,
    [ManufacturerSupplierId] int,
    [PlantId] int,
    [PreExpensePerUnit] decimal(28,10),
    [ProductCategoryId] int,
    [ProductId] int NOT NULL DEFAULT 0,
    [ProductionOrderRowId] int,
    [PurchaseOrderId] int NOT NULL DEFAULT 0,
    [RequirementId] int,
    [RowNumber] int NOT NULL DEFAULT 0,
    [ValuePerUnit] decimal(28,10),
    [VatId] int
);
CREATE TABLE [PurchaseOrders] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CarriageTypeId] int,
    [CurrencyId] int,
    [DeadlineId] int,
    [DepositId] int NOT NULL DEFAULT 0,
    [DestinationId] int,
    [Discount1] decimal(28,10) NOT NULL DEFAULT 0,
    [Discount2] decimal(28,10) NOT NULL DEFAULT 0,
    [DocumentDate] datetime NOT NULL,
    [DocumentNumber] nvarchar,
    [ExchangeRateValue] decimal(28,10),
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [PaymentMethodId] int,
    [PurchaseOrderReasonId] int,
    [PurchaseRequestReference] nvarchar,
    [PurchaseRequestReferenceDate] datetime,
    [SupplierId] int NOT NULL DEFAULT 0,
    [TransportTypeId] int
);
CREATE TABLE [Qualities] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Description] nvarchar,
    [Flute1Id] int,
    [Flute2Id] int,
    [Flute3Id] int,
    [FluteDefinitionId] int,
    [FluteId] int,
    [Grammage] decimal(28,10),
    [Innerliner1Id] int,
    [Innerliner2Id] int,
    [Innerliner3Id] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsProductionQuality] bit NOT NULL DEFAULT 0,
    [OuterlinerId] int,
    [Type] int
);
CREATE TABLE [QualitySuppliers] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [QualityId] int,
    [SupplierId] int
);
CREATE TABLE [QuoteRows] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Discount1] decimal(28,10) NOT NULL DEFAULT 0,
    [Discount2] decimal(28,10) NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Price] decimal(28,10) NOT NULL DEFAULT 0,
    [ProductId] int,
    [Quantity] decimal(28,10) NOT NULL DEFAULT 0,
    [QuoteId] int
);
CREATE TABLE [Quotes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CustomerId] int,
    [CustomerReference] nvarchar,
    [Date] datetime NOT NULL,
    [Discount1] decimal(28,10) NOT NULL DEFAULT 0,
    [Discount2] decimal(28,10) NOT NULL DEFAULT 0,
    [DocumentNumber] nvarchar,
    [PaymentMethodId] int
);
CREATE TABLE [Rates] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Description] nvarchar
);
CREATE TABLE [Regions] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CountryId] int,
    [Name] nvarchar
);
CREATE TABLE [Requirements] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [FatherRequirementId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [MainQuantity] decimal(28,10) NOT NULL DEFAULT 0,
    [ProductId] int NOT NULL DEFAULT 0,
    [ProductionOrderRowId] int,
    [Sequence] int,
    [StatusId] int
);
CREATE TABLE [ReservationRows] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsClosed] bit NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [MachineId] int,
    [MainQuantity] decimal(28,10) NOT NULL DEFAULT 0,
    [ProductId] int,
    [ProductionOrderRowId] int,
    [Quantity] decimal(28,10) NOT NULL DEFAULT 0,
    [QuaternaryQuantity] decimal(28,10) NOT NULL DEFAULT 0,
    [ScrapQuantity] decimal(28,10) NOT NULL DEFAULT 0,
    [SecondaryQuantity] decimal(28,10) NOT NULL DEFAULT 0,
    [Sequence] int,
    [TertiaryQuantity] decimal(28,10) NOT NULL DEFAULT 0
);
CREATE TABLE [SalesAgents] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Description] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [SalesOrderRows] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CarriageTypeId] int,
    [CurrencyId] int,
    [CustomerReference] nvarchar,
    [CustomerReferenceDate] datetime,
    [CustomerReferenceRow] int,
    [DeadlineId] int,
    [Discount1] decimal(28,10) NOT NULL DEFAULT 0,
    [Discount2] decimal(28,10) NOT NULL DEFAULT 0,
    [EstimateId] int,
    [ExchangeRateValue] decimal(28,10),
    [IsClosed] bit NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [MeasureUnitId] int,
    [OriginalDate] datetime,
    [OverTolerancePercent] decimal(28,10),
    [PaymentMethodId] int,
    [Price] decimal(28,10) NOT NULL DEFAULT 0,
    [ProductId] int NOT NULL DEFAULT 0,
    [Quantity] decimal(28,10) NOT NULL DEFAULT 0,
    [QuoteRowId] int,
    [RowDiscount1] decimal(28,10) NOT NULL DEFAULT 0,
    [RowDiscount2] decimal(28,10) NOT NULL DEFAULT 0,
    [RowNumber] int NOT NULL DEFAULT 0,
    [SalesAgent2Id] int,
    [SalesAgentId] int,
    [SalesOrderId] int,
    [ShippingDate] datetime NOT NULL,
    [ToleranceType] int,
    [TransportTypeId] int,
    [UnderTolerancePercent] decimal(28,10),
    [VatId] int
);
CREATE TABLE [ScoreTypes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [ExternalCode] nvarchar,
    [IsDefault] bit NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [Series] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ExternalCode] nvarchar,
    [IsDefault] bit NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [SettingCategories] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Name] nvarchar
);
CREATE TABLE [Settings] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Name] nvarchar,
    [SettingCategoryId] int,
    [Value] nvarchar
);
CREATE TABLE [Subjects] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [TableId] int,
    [TableRecordId] int
);
CREATE TABLE [Suppliers] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Address] nvarchar,
    [BankId] int,
    [Cap] nvarchar,
    [CarriageTypeId] int,
    [CertificationId] int,
    [CityId] int,
    [Code] nvarchar,
    [CurrencyId] int,
    [DeadlineId] int,
    [Discount1] decimal(28,10),
    [Discount2] decimal(28,10),
    [Email] nvarchar,
    [ExternalCode] nvarchar,
    [FiscalCode] nvarchar,
    [InboundSheetsTolerance] decimal(28,10),
    [InboundSheetsTolerancePercent] decimal(28,10),
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Name1] nvarchar,
    [PaymentMethodId] int,
    [PhoneNumber] nvarchar,
    [SalesAgentId] int,
    [TransportTypeId] int,
    [VatId] int,
    [VatNumber] nvarchar
);
CREATE TABLE [SuppliersPlants] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDefault] bit NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [PlantId] int,
    [SupplierId] int
);
CREATE TABLE [SyncDataLogEntries] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CreatedAt] datetime NOT NULL,
    [DataClass] int NOT NULL DEFAULT 0,
    [IsRecordDeleted] bit NOT NULL DEFAULT 0,
    [ParentId] int,
    [RecordId] int NOT NULL DEFAULT 0,
    [UserName] nvarchar
);
CREATE TABLE [TableFields] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Name] nvarchar,
    [TableId] int
);
CREATE TABLE [Tables] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [EntityName] nvarchar,
    [Name] nvarchar
);
CREATE TABLE [TransactionTypes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [AccountTypeId] int,
    [Code] nvarchar,
    [Description] nvarchar,
    [ExternalCode] nvarchar,
    [InventoryEffectType] int NOT NULL DEFAULT 0,
    [IsCreditNote] bit NOT NULL DEFAULT 0,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsFiscalId] int,
    [SubcontractorTreatmentId] int,
    [TrayAssemblyActionType] int NOT NULL DEFAULT 0,
    [TreatmentId] int
);
CREATE TABLE [TransportTypes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [CopiesDescriptions] nvarchar,
    [CopiesNumber] int NOT NULL DEFAULT 0,
    [Description] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0
);
CREATE TABLE [TripRowPallets] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [PalletId] int NOT NULL DEFAULT 0,
    [Quantity] decimal(28,10),
    [TripRowId] int
);
CREATE TABLE [TripRows] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [DeliveryId] int,
    [DeliveryModeId] int,
    [DepositId] int NOT NULL DEFAULT 0,
    [DestinationId] int,
    [Distance] decimal(28,10) NOT NULL DEFAULT 0,
    [HolderDepositId] int,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [IsThirdParty] bit NOT NULL DEFAULT 0,
    [PlantId] int,
    [Sequence] int,
    [ShippingQuantity] decimal(28,10) NOT NULL DEFAULT 0,
    [TripId] int,
    [TruckloadM3] decimal(28,10) NOT NULL DEFAULT 0,
    [UdcNumber] int
);
CREATE TABLE [Trips] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [DocumentNumber] nvarchar,
    [GrossWeight] decimal(28,10),
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [LoadDateTime] datetime,
    [NetWeight] decimal(28,10),
    [StatusId] int,
    [TareWeight] decimal(28,10),
    [TransportDateTime] datetime NOT NULL
);
CREATE TABLE [Vats] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Code] nvarchar,
    [Description] nvarchar,
    [ExternalCode] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Percentage] decimal(28,10)
);
CREATE TABLE [WasteQuantities] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [ProductTransactionRowId] int NOT NULL DEFAULT 0,
    [Quantity] decimal(28,10) NOT NULL DEFAULT 0,
    [WasteReasonId] int
);
CREATE TABLE [WasteReasons] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Description] nvarchar,
    [IsDeleted] bit NOT NULL DEFAULT 0,
    [Type] int
);
