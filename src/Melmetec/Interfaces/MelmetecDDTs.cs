/*
 * Exports outbound delivery documents for the customer whose code matches
 * MelmetecManager.CustomerCode as semicolon-separated CSV files and uploads them by FTP. SendAll
 * picks the transactions not yet exported, has _getOutboundFilePath load each one in its own
 * lazy-loading context, and has _generateDocument write one CSV line per non-deleted row. After
 * every file is uploaded, SendAll records a sync entry tagged with Type for each picked
 * transaction, so the next run skips them. GetCustomerReferences supplies each row's customer
 * reference by searching the delivery, then the sales order row, then the order.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Utilities.MathExtensions;
using ERP.Domain.Utilities.String;

namespace CyroNor.Melmetec.Interfaces
{
  public static class MelmetecDDTs
  {
    /// <summary>
    /// Tag stored on ProductTransactionSync rows, so that SendAll can tell which transactions this
    /// export has already handled.
    /// </summary>
    public static string Type { get { return "MelmetecDDTs"; } }

    /// <summary>
    /// Local folder where _generateDocument writes each CSV file before it is uploaded.
    /// </summary>
    public static string AttachmentPath { get { return AppSettings.GetValue("CyroNor.Melmetec.DDTs.AttachmentPath"); } }

    public static string FTPUser { get { return AppSettings.GetValue("CyroNor.Melmetec.DDTs.FTP.User"); } }

    public static string FTPPassword { get { return AppSettings.GetValue("CyroNor.Melmetec.DDTs.FTP.Password"); } }

    public static string FTPServer { get { return AppSettings.GetValue("CyroNor.Melmetec.DDTs.FTP.Server"); } }

    public static void SendAll()
    {
      if (!MelmetecManager.IsConnected)
      {
        throw new Exception("Please enable Melmetec in the Jalvovik Settings");
      }
      if (string.IsNullOrEmpty(MelmetecManager.CustomerCode))
      {
        throw new Exception("Please set Melmetec CustomerCode");
      }
      if (string.IsNullOrEmpty(MelmetecDDTs.AttachmentPath))
      {
        throw new Exception("Please set Melmetec AttachmentPath");
      }

      List<string> localAttachmentPathList = new List<string>();
      // One context serves both the selection query and the sync rows written at the end, so
      // SaveChanges commits all the marks together.
      using (ErpDatabaseContainer localDbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
      {
        int treatmentOutboundId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Outbound");
        int productTransactionStateEditingId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductTransactionStates:Editing");
        // Selects outbound, non-credit-note transactions for the configured customer that are not
        // in the editing state, have at least one non-deleted row and have no non-deleted sync of
        // this Type.
        List<int> localProductTransactionIds = localDbContext.ProductTransactions
          .Where(x => x.TransactionType.TreatmentId == treatmentOutboundId
                        && x.CustomerId!=null 
                      && x.Customer.Code == MelmetecManager.CustomerCode 
                        && !x.ProductTransactionSyncs.Any(y => !y.IsDeleted && y.Type == Type) 
                        && x.ProductTransactionRows.Any(y => !y.IsDeleted) 
                      && x.StateId !=productTransactionStateEditingId
                      && x.TransactionType.IsCreditNote == false
                 ).Select(x => x.Id).ToList();
        foreach (int localProductTransactionId in localProductTransactionIds)
        {
          
          // Each call opens a separate context and writes a file to AttachmentPath, so files exist
          // on disk before any upload begins.
          string localAttachmentPath = MelmetecDDTs._getOutboundFilePath(localProductTransactionId);
          if (!string.IsNullOrEmpty(localAttachmentPath))
          {
            localAttachmentPathList.Add(localAttachmentPath);
          }
        }
        // upload file on ftp
        if (localAttachmentPathList.Any())
        {
          // Each file goes to the FTP server root under its bare file name, so two files with the
          // same name overwrite each other there.
          foreach (string localAttachmentPath in localAttachmentPathList)
          {
            FileInfo localFileInfo = new FileInfo(localAttachmentPath);
            WebClient localClient = new WebClient();
            localClient.Credentials = new NetworkCredential(FTPUser, FTPPassword);
            localClient.UploadFile( $@"ftp://{FTPServer}/{localFileInfo.Name}", localFileInfo.FullName);
          }
        }
        // Sync rows are added only after every upload returns; if an upload throws, SaveChanges is
        // never reached, nothing is marked and the next run selects the same transactions again.
        // Every selected id is marked here, whether or not a path was returned for it.
        foreach (int localProductTransactionId in localProductTransactionIds)
        {
          localDbContext.ProductTransactionSyncs.Add(new ProductTransactionSync()
          {
            ProductTransactionId = localProductTransactionId,
            Type = Type,
            TimeStamp = DateTime.Now
          });
        }
        localDbContext.SaveChanges();
      }
    }

    static private string _getOutboundFilePath(int productTransactionId)
    {
      if (!MelmetecManager.IsConnected)
      {
        throw new Exception("Please enable Melmetec in the Jalvovik Settings");
      }
      using (ErpDatabaseContainer dbcontext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
      {
        // Lazy loading lets _generateDocument walk Customer, rows, Product, Delivery and order
        // navigation properties, which is why generation runs inside this using block while the
        // context is still open.
        dbcontext.Configuration.LazyLoadingEnabled = true;
        // First throws if no transaction has this id.
        ProductTransaction productTransaction = dbcontext.ProductTransactions.Where(x => x.Id == productTransactionId).First();
        if (productTransaction.CustomerId.IsNullOrZero())
        {
          throw new Exception("Melmetec: this ProductTransaction has no customer");
        }
        
       
        if (productTransaction.Customer.Code != MelmetecManager.CustomerCode)
        {
          throw new Exception("Melmetec: this ProductTransaction has other customer");
        }
        
        // Any failure while building or writing the CSV is rethrown with a Melmetec-specific
        // message, keeping the original as the inner exception.
        try
        {
          return MelmetecDDTs._generateDocument(productTransaction);
        }
        catch (Exception ex)
        {
          throw new Exception("Error generating Melmetec ProductTransaction", ex);
        }
      }
    }

    static private string _generateDocument(ProductTransaction productTransaction)
    {
      StringBuilder localCsvStringBuilder = new StringBuilder();
      // Rows are written in RowNumber order and deleted rows are left out, so the file can hold
      // fewer lines than the transaction has rows.
      foreach (ProductTransactionRow productTransactionRow in 
          from x in productTransaction.ProductTransactionRows
          where !x.IsDeleted
          orderby  x.RowNumber 
          select x)
      {
        // Each line gets 15 fields joined by semicolons; text fields are wrapped in double quotes
        // while dates and numbers are not.
        List<string> localStringList = new List<string>();
        // customer reference
        (string Reference, int? Row, DateTime? Date) reference = productTransactionRow.GetCustomerReferences();
        localStringList.Add($"\"{reference.Reference ?? string.Empty}\"");
        localStringList.Add(reference.Date?.ToString("yyyy-MM-dd") ?? string.Empty);
        // The reference row is padded to two digits, so 7 becomes "07"; a missing row or date
        // leaves its field empty.
        localStringList.Add(reference.Row?.ToString("00") ?? string.Empty);
        localStringList.Add($"\"{MelmetecManager.OurCode}\"");
        localStringList.Add($"\"{productTransaction.DocumentNumber}\"");
        localStringList.Add(productTransaction.DocumentDate.ToString("yyyy-MM-dd"));
        localStringList.Add(productTransactionRow.RowNumber.ToString("F0"));
        // Takes the first non-deleted product reference for this transaction's customer; with
        // none, DefaultIfEmpty gives an empty string and the field is written as "".
        string productCode = productTransactionRow.Product
          .ProductCustomerReferences
          .Where<ProductCustomerReference>((Func<ProductCustomerReference, bool>) (x => !x.IsDeleted && x.CustomerId == productTransactionRow.ProductTransaction.CustomerId))
          .Select<ProductCustomerReference, string>((Func<ProductCustomerReference, string>) (x => x.Reference)).DefaultIfEmpty<string>("").FirstOrDefault<string>();
        localStringList.Add($@"""{productCode}""");
        localStringList.Add( $"\"{productTransactionRow.Description1}\"");
        
        localStringList.Add($"\"CT\"");
        localStringList.Add(productTransactionRow.MainQuantity.ToString("F0"));
        // Invariant culture keeps a dot as decimal separator, so 2.5 is written as 2.5000 whatever
        // the machine culture.
        localStringList.Add(productTransactionRow.ValuePerUnit.Value.ToString("F4", (IFormatProvider) CultureInfo.InvariantCulture));
        localStringList.Add(productTransactionRow.Discount1.GetValueOrDefault().ToString("F0"));
        // Left empty when the row has no delivery.
        localStringList.Add((productTransactionRow.Delivery?.ShippingDate.ToString( "yyyy-MM-dd" ) ?? string.Empty));
        localStringList.Add($"\"NI08\"");
        localCsvStringBuilder.AppendLine(string.Join(";",localStringList));
      }
      // The name is the document date as yyyyMMdd, a dash, the document number and "-01", for
      // example number 123 gives yyyyMMdd-123-01, then passed through MakeValidFileName before
      // ".csv" is added.
      string localFileName = $@"{productTransaction.DocumentDate.ToString( "yyyyMMdd" )}-{productTransaction.DocumentNumber}-01".MakeValidFileName();
      string localAttachmentPath = Path.Combine(MelmetecDDTs.AttachmentPath, $"{localFileName}.csv");
      // An existing file with the same name in AttachmentPath is overwritten.
      using (StreamWriter localStreamWriter = new StreamWriter(localAttachmentPath))
      {
        localStreamWriter.Write(localCsvStringBuilder.ToString());
        localStreamWriter.Close();
      }
      return localAttachmentPath;
    }
    public static (string, int?, DateTime?) GetCustomerReferences(this ProductTransactionRow productTransactionRow)
    {
      // cerco un rif_cliente sulle righe prima sulla consegna poi dell'ordine poi sul documento
      if (productTransactionRow?.Delivery != null)
      {
        // A source counts as having a reference when its text is non-empty, its row is non-null
        // and non-zero, or its date has a value; for example empty text, row 0 and no date falls
        // through to the sales order row, while row 3 alone is returned at once.
        if (!string.IsNullOrEmpty(productTransactionRow.Delivery.CustomerReference) || !(productTransactionRow.Delivery.CustomerReferenceRow.IsNullOrZero() && !productTransactionRow.Delivery.CustomerReferenceDate.HasValue))
          return (productTransactionRow.Delivery.CustomerReference, productTransactionRow.Delivery.CustomerReferenceRow, productTransactionRow.Delivery.CustomerReferenceDate);
        // A delivery without a sales order row ends the search and falls through to the empty
        // result.
        if (productTransactionRow.Delivery.SalesOrderRow != null)
        {
          if (!string.IsNullOrEmpty(productTransactionRow.Delivery.SalesOrderRow.CustomerReference) || !(productTransactionRow.Delivery.SalesOrderRow.CustomerReferenceRow.IsNullOrZero() && !productTransactionRow.Delivery.SalesOrderRow.CustomerReferenceDate.HasValue))
            return (productTransactionRow.Delivery.SalesOrderRow.CustomerReference, productTransactionRow.Delivery.SalesOrderRow.CustomerReferenceRow, productTransactionRow.Delivery.SalesOrderRow.CustomerReferenceDate);
          if (productTransactionRow.Delivery.SalesOrderRow.Order != null)
          {
            if (!string.IsNullOrEmpty(productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReference) || !(productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReferenceRow.IsNullOrZero() && !productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReferenceDate.HasValue))
              return (productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReference, productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReferenceRow, productTransactionRow.Delivery.SalesOrderRow.Order.CustomerReferenceDate);
          }
        }
      }
      // With no delivery, or no level that has a reference, all three parts come back null, which
      // _generateDocument writes as an empty quoted reference and two empty fields.
      int? customerReferenceRow = new int?();
      DateTime? customerReferenceDate = new DateTime?();
      return (null, customerReferenceRow, customerReferenceDate);
    }
  }
}
