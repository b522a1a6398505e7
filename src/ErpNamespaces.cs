// Namespaces of the ERP that this program's files import. ERP.Domain.DatabaseContextManager and ERP.Domain.ComboBoxItems
// are also types of the ERP.Domain assembly: declared here as namespaces, both forms compile (warning CS0435) and read the
// same state (ERP.Domain.ConnectionStrings, the ComboBoxItemsIds settings). The other namespaces are only imported.
namespace ERP.Domain.DatabaseContextManager
{
    /// <summary>
    /// Static pass-through to the connection strings held by ERP.Domain.ConnectionStrings: no field
    /// is kept here, so every get reads that holder's current value and every set writes it for all
    /// other readers.
    /// </summary>
    public static class ConnectionStringsManager
    {
        /// <summary>
        /// Connection string of the main database; MultiEstimateHub.Initialize builds its
        /// ErpDatabaseContainer from this value, so it must be set before that call, and a later
        /// change reaches only contexts created after it.
        /// </summary>
        public static string SelectedConnectionString {
            // global:: starts the name lookup at the root namespace, so a nested namespace or type
            // whose name also begins with ERP cannot capture the reference.
            get => global::ERP.Domain.ConnectionStrings.Selected;
            set => global::ERP.Domain.ConnectionStrings.Selected = value;
        }

        /// <summary>
        /// A second connection string, used for views, kept in its own property of the same holder
        /// and forwarded the same way.
        /// </summary>
        public static string SelectedViewsConnectionString {
            get => global::ERP.Domain.ConnectionStrings.SelectedViews;
            set => global::ERP.Domain.ConnectionStrings.SelectedViews = value;
        }
    }
}

namespace ERP.Domain.ComboBoxItems
{
    using static global::ERP.Domain.Components.ComboBoxItemIds;

    /// <summary>
    /// Ids of product group types, one property per type: each getter calls Get, imported by the
    /// using static above, with the class name and the property name taken from nameof, so renaming
    /// either changes the key that is looked up.
    /// </summary>
    public static class ProductGroupProductTypes
    {
        /// <summary>
        /// Example: reading FinishedGood runs Get("ProductGroupProductTypes", "FinishedGood");
        /// nothing here caches the int it returns, so each read repeats the lookup.
        /// </summary>
        public static int FinishedGood => Get(nameof(ProductGroupProductTypes), nameof(FinishedGood));
        public static int PaperRoll => Get(nameof(ProductGroupProductTypes), nameof(PaperRoll));
        public static int CutPaperRoll => Get(nameof(ProductGroupProductTypes), nameof(CutPaperRoll));
        public static int PrintedPaperRoll => Get(nameof(ProductGroupProductTypes), nameof(PrintedPaperRoll));
        public static int Color => Get(nameof(ProductGroupProductTypes), nameof(Color));
        public static int Cutter => Get(nameof(ProductGroupProductTypes), nameof(Cutter));
        public static int Cliche => Get(nameof(ProductGroupProductTypes), nameof(Cliche));
        /// <summary>
        /// A new type is added as one more line in this form; its nameof pair must equal the key
        /// parts the setting uses, or Get receives another key.
        /// </summary>
        public static int CorrugatedSheet => Get(nameof(ProductGroupProductTypes), nameof(CorrugatedSheet));
    }

    public static class DepositLocationTypes
    {
        /// <summary>
        /// The only location type with a key here; it reads Get("DepositLocationTypes",
        /// "Quarantine").
        /// </summary>
        public static int Quarantine => Get(nameof(DepositLocationTypes), nameof(Quarantine));
    }

    public static class MachineGroups
    {
        /// <summary>
        /// Same pattern for machine groups: Assembler reads Get("MachineGroups", "Assembler") on
        /// every access.
        /// </summary>
        public static int Assembler => Get(nameof(MachineGroups), nameof(Assembler));
    }

    /// <summary>First part of the ComboBoxItemsIds setting keys (nameof(Advanced)).</summary>
    public static class Advanced { }

    /// <summary>Second part of the ComboBoxItemsIds setting keys (nameof(ComboBoxItemsIds)).</summary>
    public static class ComboBoxItemsIds { }
}

namespace ERP.Components.Helpers { }
namespace ERP.Database.Components.Enums.Enums.Corr { }
namespace ERP.Database.Context { }
namespace ERP.Database.CustomJsons { }
namespace ERP.Database.Enumerators { }
namespace ERP.Database.Helpers { }
namespace ERP.Database.Models { }
namespace ERP.Database.Static { }
namespace ERP.Database.Vue { }
namespace ERP.Domain { }
namespace ERP.Domain.Components.Notification { }
namespace ERP.Domain.Composites { }
namespace ERP.Domain.Constants { }
namespace ERP.Domain.Costs { }
namespace ERP.Domain.DataAccess { }
namespace ERP.Domain.DatabaseContextManager.Abstractions { }
namespace ERP.Domain.Dto { }
namespace ERP.Domain.Dto.Queries.Warehouse.Deposits { }
namespace ERP.Domain.Dto.Queries.Warehouse.ProductTransactions { }
namespace ERP.Domain.Dto.Queries.Warehouse.Productions.ProductionOrders { }
namespace ERP.Domain.Dto.Queries.Warehouse.TransactionTypes { }
namespace ERP.Domain.Dto.WizardProcedure.Dto { }
namespace ERP.Domain.EntityManager { }
namespace ERP.Domain.Enums { }
namespace ERP.Domain.Estimates { }
namespace ERP.Domain.Factories { }
namespace ERP.Domain.Helpers { }
namespace ERP.Domain.Helpers.Process { }
namespace ERP.Domain.Interfaces.Attributes { }
namespace ERP.Domain.Maps.Shared { }
namespace ERP.Domain.MongoDataTransfer.Base { }
namespace ERP.Domain.Naming { }
namespace ERP.Domain.OAuth2.Office365 { }
namespace ERP.Domain.Objects.IntegratedUnits.Dispatches { }
namespace ERP.Domain.ProductTransactions.Components { }
namespace ERP.Domain.Reporting.Model.OperationalReports { }
namespace ERP.Domain.Services { }
namespace ERP.Domain.Services.Impl { }
namespace ERP.Domain.Services.Interfaces { }
namespace ERP.Domain.Services.Validations { }
namespace ERP.Domain.Services.Warehouse.Productions.ProductionOrderRowsRoutingsStatus { }
namespace ERP.Domain.Services.Warehouse.Productions.ProductionOrderRowsRoutingsStatus.Commands { }
namespace ERP.Domain.Services.Warehouse.Productions.ProductionOrderRowsRoutingsStatus.Dto { }
namespace ERP.Domain.Services.Warehouse.Productions.ProductionOrderRowsRoutingsStatus.Queries { }
namespace ERP.Domain.Services.Warehouse.Productions.ProductionOrdersRows { }
namespace ERP.Domain.Services.Warehouse.Productions.ProductionOrdersRows.Dto { }
namespace ERP.Domain.Services.Warehouse.Productions.ProductionOrdersRows.Queries { }
namespace ERP.Domain.Services.Warehouse.Productions.ProductionOrdersRows.ReservationsRows.Queries { }
namespace ERP.Domain.Services.Warehouse.Productions.ProductionOrdersRows.ReservationsRows.Queries.Dto { }
namespace ERP.Domain.StorageRelocations.Models.ViewModels { }
namespace ERP.Domain.Transformations.Base { }
namespace ERP.Domain.Transformations.WarehouseTransformations { }
namespace ERP.Domain.Utilities { }
namespace ERP.Domain.Utilities.ArrayExtensions { }
namespace ERP.Domain.Utilities.DataComparison { }
namespace ERP.Domain.Utilities.DataTransfers { }
namespace ERP.Domain.Utilities.Database { }
namespace ERP.Domain.Utilities.ExceptionsHandler { }
namespace ERP.Domain.Utilities.Extensions { }
namespace ERP.Domain.Utilities.FileUtilities { }
namespace ERP.Domain.Utilities.Logs { }
namespace ERP.Domain.Utilities.StringUtilities { }
namespace ERP.Domain.ViewManager { }
namespace Infralution.Localization.Wpf { }
namespace Infralution.Localization.Wpf.Properties { }
