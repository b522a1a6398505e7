/*
 * Holds one incoming order header as a BSON document with an ObjectId key, the customer data, the
 * customer reference and its list of rows. OrderId and IsLoading raise a change notification when
 * set, while the BsonIgnore properties are derived on each read for display. Validate only checks
 * that a customer has been assigned.
 */
using ERP.Database.Views;
using ERP.Domain.Extensions;
using ERP.Domain.Utilities.MathExtensions;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace CyroNor.WebOrd.Requests.Orders
{
    public class DynaOrdOrder : BaseViewItem
    {
        private int _orderId;
        [BsonIgnore]
        private bool _isLoading;

        public ObjectId _id { get; set; }

        public bool IsProcessed { get; set; }
        public WebOrdInterface Interface { get; set; }
        public string MessageId { get; set; }
        public string CustomerName { get; set; }
        public int CustomerId { get; set; }
        public string UntrimmedCustomerReference { get; set; }
        public string CustomerReference { get; set; }
        public int? CustomerReferenceRow { get; set; }
        public DateTime? CustomerReferenceDate { get; set; }
        public int OrderId
        {
            get => _orderId;
            set
            {
                _orderId = value;
                NotifyPropertyChanged("OrderId");
            }
        }
        
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// True only when the DynaOrd flag is on, the order carries a non-empty ObjectId, and
        /// CustomerId is 0; the cast to int? lets the nullable IsNullOrZero extension apply to a
        /// plain int.
        /// </summary>
        [BsonIgnore]
        public bool ShowChangeCustomerButton => WebordManager.IsDyna_AI_OrdEnabled && _id != ObjectId.Empty && ((int?)CustomerId).IsNullOrZero();
        /// <summary>
        /// The file name is MessageId plus ".pdf" inside a fixed share folder; a null MessageId
        /// gives a bare ".pdf" name.
        /// </summary>
        [BsonIgnore]
        public string AttachmentPath => System.IO.Path.Combine(@"\\192.168.100.231\validation_orders", MessageId + ".pdf");
        [BsonIgnore]
        public string CustomerReferenceString
        {
            get
            {
                string result = CustomerReference;
                if (CustomerReferenceRow.HasValue)
                {
                    result += " / " + CustomerReferenceRow;
                }
                if (CustomerReferenceDate.HasValue)
                {
                    result += String.Format(" - {0:dd/MM/yyyy}", CustomerReferenceDate);
                }
                return result;
            }
        }
        public List<DynaOrdOrderRow> Rows { get; set; }

        /// <summary>
        /// Rows starts as an empty list, so rows can be added without a null check unless a caller
        /// sets it to null.
        /// </summary>
        public DynaOrdOrder() { Rows = new List<DynaOrdOrderRow>(); }

        public bool Validate()
        {
            // Only the customer is checked: any order whose CustomerId is not 0 passes, even with
            // no rows.
            if (((int?)CustomerId).IsNullOrZero())
            {
                return false;
            }
            return true;
        }
    }
}
