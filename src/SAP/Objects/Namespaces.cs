// Namespaces the SAP requests import; they hold no types.
namespace CyroNor.SAP.Objects.Clients { }
namespace CyroNor.SAP.Objects.FatturaPA { }
namespace CyroNor.SAP.Objects.PaymentMethods { }
namespace CyroNor.SAP.Objects.ProductTransactions { }
namespace CyroNor.SAP.Requests.Users { }
