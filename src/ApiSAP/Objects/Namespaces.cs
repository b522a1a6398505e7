// Namespaces the module's files import that hold no types.
namespace CyroNor.ApiSAP.Objects.ProductTransaction { }
namespace CyroNor.ApiSAP.Objects.SalesOrder { }
