/*
 * Shapes a production order report with a header holding guid, jalvovikId, warehouse, notes and
 * the production order reference. Three line lists follow, for used products, expenses and
 * produced goods. The lists have no defaults and stay null until assigned.
 */
using System.Collections.Generic;
using CyroNor.Peltezo.Objects.DispatchOrder;
using ERP.Database;

namespace CyroNor.Peltezo.Objects.ProductionOrder
{
    public class Body
    {
        public string guid //Production order GUID
        {
            get;
            set;
        }
        public string jalvovikId { get; set; }
        public string warehouseCode { get; set; }
        public string notes { get; set; }
        public string jalvovikProductionOrder { get; set; }
        public List<UsedLine> usedLines { get; set; }

        public List<ExpenseLine> expenseLines { get; set; }

        public List<ProducedLine> producedLines { get; set; }     
        
    }
    public class UsedLine
    {
        public string productGuid { get; set; }

        public string unitOfMeasureGuid { get; set; }
        public decimal quantity { get; set; }

        //Inventory Transactions are different, this is the cost of the record we are USING. 
        public decimal referenceUnitCost { get; set; }
    }

    public class ExpenseLine
    {
        /// <summary>
        /// Expense lines name their item by sku, while used and produced lines use a product GUID.
        /// </summary>
        public string sku { get; set; }
        public string unitOfMeasureGuid {get; set;}
        public decimal quantity { get; set; }
    }
    
    public class ProducedLine
    {
        public string productGuid { get; set; }
        public string unitOfMeasureGuid {get; set;}
        public decimal quantity { get; set; }
        
        // Trazabilidad 
        public string lotName { get; set; }
    }

    public class Response
    {
        public string guid { get; set; }
    }
}
