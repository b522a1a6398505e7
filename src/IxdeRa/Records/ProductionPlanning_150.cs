/*
 * Builds record type 150 rows (IN_Table, all string fields) from sales order rows or reservation
 * rows by loading the matching database rows by Id. Each method opens its own database context and
 * runs one projected query. It then formats quantities and dates as text. Only the reservation
 * path drops records that already exist for type 150.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MiniExcelLibs;
using System.Threading.Tasks;
using System.Data.Entity;
using ERP.Domain;
using ERP.Database;

namespace CyroNor.IxdeRa.Records
{
	public class ProductionPlanning_150
	{
		public static async Task<List<IN_Table>> ParseFromSalesOrder(List<SalesOrderRow> salesOrderRows)
		{
			List<IN_Table> result = new List<IN_Table>();
			var itemIds = salesOrderRows.Select(x => x.Id).ToList();
			using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
			{
				// The projection is materialised with ToList before the loop, so formatting runs
				// in memory and rows whose Id is not found are simply absent from the result.
				foreach (var bom in dbContext.SalesOrderRows
					.Where(x => itemIds.Contains(x.Id)).Select(x => new
					{
						Field1 = x.Order.DocumentNumber,
						Field1_2 = x.RowNumber + 1,
						Field2 = x.Product.Code,
						Field3 = x.Quantity,
						Field4 = x.Order.Date,
						Field5 = x.Order.Customer.Code,
						Field6 = string.Empty,
						Field7 = string.Empty,
						Field8 = string.Empty,
						Field9 = string.Empty
					}).ToList())
				{
					result.Add(new IN_Table
					{
						Field1 = $"{bom.Field1}.{bom.Field1_2.ToString("00")}",
						Field2 = bom.Field2,
						Field3 = bom.Field3.ToString("F2"),
						Field4 = bom.Field4.ToString("ddMMyyyyHHmmss"),
						Field5 = bom.Field5,
						Field6 = bom.Field6,
						Field7 = bom.Field7,
						Field8 = bom.Field8,
						Field9 = bom.Field9,
					});
				}
			}
			return result;
		}

		public static async Task<List<IN_Table>> ParseFromReservationRow(List<ReservationRow> reservationRows)
		{
			List<IN_Table> result = new List<IN_Table>();
			var itemIds = reservationRows.Select(x => x.Id).ToList();
			using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
			{
				foreach (var bom in dbContext.ReservationRows
					.Where(x => itemIds.Contains(x.Id)).Select(x => new
					{
						Field1 = x.ProductionOrderRow.Order.DocumentNumber,
						Field1_2 = x.ProductionOrderRow.RowNumber + 1,
						Field2 = x.Product.Code,
						Field3 = x.MainQuantity,
						Field4 = x.ProductionOrderRow.ProductionOrderRowRoutingStatus
							.Where(y => !y.IsDeleted && y.FatherProductionOrderRowRoutingStatusId == null)
							.Select(y => (DateTime?)y.StartTime)
							.FirstOrDefault(),
						Field5 = x.ProductionOrderRow.Order.Customer.Code,
						Field6 = string.Empty,
						Field7 = string.Empty,
						Field8 = string.Empty,
						Field9 = dbContext.Boms.Where(y => !y.IsDeleted
							&& y.ProductId == x.ProductionOrderRow.ProductId)
							.Select(y => y.BomComponents.Where(z => !z.IsDeleted
								&& z.BomRouting.BomRoutingMaterials.Any(u => !u.IsDeleted
								&& u.ProductId == x.ProductId))
								.Select(m => m.BomRouting.Machine)
								.FirstOrDefault())
							.FirstOrDefault()
					}).ToList())
				{
					var record = new IN_Table
					{
						Field1 = $"{bom.Field1}.{bom.Field1_2.ToString("00")}",
						Field2 = bom.Field2,
						Field3 = bom.Field3.ToString("F2"),
						Field4 = (bom.Field4 ?? default(DateTime)).ToString("ddMMyyyyHHmmss"),
						Field5 = bom.Field5,
						Field6 = bom.Field6,
						Field7 = bom.Field7,
						Field8 = bom.Field8,
						Field9 = bom.Field9 == null ? string.Empty : $"{bom.Field9.Code} - {bom.Field9.Description}"
					};
					// Each record is checked on its own, so duplicates within this same batch are
					// not filtered against each other.
					if (await IxdeRaManager.Exists_IN_Table(RecordTypes._150, record) == false)
						result.Add(record);
				}
			}
			return result;
		}
	}
}
