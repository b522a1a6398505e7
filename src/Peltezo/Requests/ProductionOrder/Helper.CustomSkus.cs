/*
 * Turns the requirements of one production order row into expense lines on a production order
 * body. AddRequirement selects the row's requirements that are neither rejected nor deleted and
 * that match the caller's filter, then values them per product. It adds either one line per
 * product or a single line under a given custom SKU.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.Peltezo.Objects;
using CyroNor.Peltezo.Objects.ProductionOrder;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Utilities.MathExtensions;
using RestSharp;

namespace CyroNor.Peltezo.Requests.ProductionOrder
{
    public partial class Helper
    {
        #region Custom SKUs
        private static async Task AddRequirement(
           string customSku,
           string bobGuid,
           decimal ratio,
           ErpDatabaseContainer dbContext,
           int productionOrderRowId,
           System.Linq.Expressions.Expression<Func<Requirement, bool>> expression,
           Objects.ProductionOrder.Body productionOrderBody)
        {
            // The rejected status id is read from app settings, so requirements in that status are
            // left out.
            var rejectedStatusId = ERP.Domain.Components.AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.RequirementsStatus:RejectedRequest");

            var reqs = dbContext.Requirements
                .Where(x => x.ProductionOrderRowId == productionOrderRowId)
                .Where(x => x.StatusId != rejectedStatusId)
                .Where(expression)
                .Where(x => !x.IsDeleted);

            var list = await reqs.Select(x => new { x.Product, x.Product.ProductGroup, Quantity = x.MainQuantity }).ToListAsync();

            // The projection loads each group as a separate member; assigning it back gives every
            // product object its group before the product is passed to GetPKGSku.
            list.ForEach(x => x.Product.ProductGroup = x.ProductGroup);

            var expenseSkus = new List<ExpenseLine>();

            foreach (var productGroup in list.GroupBy(x => x.Product.Id))
            {
                // Each product is priced at StandardPriceD times 6.96, or at its monthly value
                // from the API when IsNullOrZero holds. Its line quantity is summed quantity times
                // ratio times that price, so quantities 3 and 2 with ratio 0.5 and StandardPriceD
                // 10 give 5 times 0.5 times 69.6, or 174.
                var standardPrice = (productGroup.First().Product.StandardPriceD ?? 0) * 6.96m;

                if (((decimal?)standardPrice).IsNullOrZero())
                {
                    standardPrice = await Api.GetProductMonthlyValue(productGroup.Key);
                }

                expenseSkus.Add(new ExpenseLine()
                {
                    sku = BaseHelper.GetPKGSku(productGroup.First().Product),
                    unitOfMeasureGuid = bobGuid,
                    quantity = productGroup.Sum(x => x.Quantity) * ratio * standardPrice
                });
            }

            if (expenseSkus.Any())
            {
                // A non-empty custom SKU folds all per-product lines into one line carrying their
                // summed value; otherwise each per-product line is added, and with no matching
                // requirements nothing is added.
                if (!string.IsNullOrEmpty(customSku))
                {
                    productionOrderBody.expenseLines.Add(new ExpenseLine()
                    {
                        sku = customSku,
                        unitOfMeasureGuid = bobGuid,
                        quantity = expenseSkus.Sum(x => x.quantity),
                    });
                }
                else
                {
                    productionOrderBody.expenseLines.AddRange(expenseSkus);
                }
            }
        }
        #endregion
    }
}
