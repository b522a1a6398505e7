namespace ERP.Database
{
    // IsNew: the entity has not been saved yet (no Id from the database). Read-only, so it is not a column.
    public partial class Customer { public bool IsNew => Id == 0; }
    public partial class CustomerSeries { public bool IsNew => Id == 0; }
    public partial class Product { public bool IsNew => Id == 0; }
    public partial class ProductTransaction { public bool IsNew => Id == 0; }
    public partial class ProductTransactionRow { public bool IsNew => Id == 0; }
    public partial class PurchaseOrder { public bool IsNew => Id == 0; }
    public partial class PurchaseOrderRow { public bool IsNew => Id == 0; }
    public partial class Supplier { public bool IsNew => Id == 0; }
}
