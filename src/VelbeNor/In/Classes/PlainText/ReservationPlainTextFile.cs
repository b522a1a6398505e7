/*
 * Describes a nine-field reservation record as a PlainTextFile. The constructor creates each typed
 * field with its width and adds it to the inherited fields collection, keyed 1 to 9 in the order
 * the statements run. The SetValues overloads then fill those same instances through the readonly
 * members, with no lookup by key. The constructor therefore runs before any SetValues call, and
 * the short overload delegates to the full one with fixed defaults.
 */
using System;

namespace CyroNor.VelbeNor.In.Classes.PlainText
{
    public class ReservationPlainTextFile : PlainTextFile
    {
        private readonly StringPlainTextField orderNumberField;
        private readonly StringPlainTextField partNumberField;
        private readonly StringPlainTextField partRunIdField;
        private readonly StringPlainTextField supplierCodeField;
        private readonly IntPlainTextField transactionCodeField;
        private readonly DatePlainTextField dateOfArrivalField;
        private readonly TimePlainTextField timeOfArrivalField;
        private readonly IntPlainTextField quantityField;
        private readonly StringPlainTextField orderNotFinishedField;

        #region Contructors

        public ReservationPlainTextFile()
        {
            // Keys start at 1 and rise by one per Add, so the order of these statements sets each
            // field's position; the declared widths total 41.
            int index = 1;
            orderNumberField = new StringPlainTextField(10);
            fields.Add(index++, orderNumberField);
            partNumberField = new StringPlainTextField(4);
            fields.Add(index++, partNumberField);
            partRunIdField = new StringPlainTextField(1);
            fields.Add(index++, partRunIdField);
            supplierCodeField = new StringPlainTextField(6);
            fields.Add(index++, supplierCodeField);
            transactionCodeField = new IntPlainTextField(1);
            fields.Add(index++, transactionCodeField);
            dateOfArrivalField = new DatePlainTextField(8);
            fields.Add(index++, dateOfArrivalField);
            timeOfArrivalField = new TimePlainTextField(4);
            fields.Add(index++, timeOfArrivalField);
            quantityField = new IntPlainTextField(6);
            fields.Add(index++, quantityField);
            orderNotFinishedField = new StringPlainTextField(1);
            fields.Add(index++, orderNotFinishedField);
        }

        #endregion

        /// <summary>
        /// Assigns all nine fields at once; values pass straight to the field objects with no
        /// length check here, so a value longer than its field's width reaches the field unchanged.
        /// </summary>
        public void SetValues(
            string orderNumber,
            string partNumber,
            string partRunId,
            string supplierCode,
            int transactionCode,
            DateTime dateOfArrival,
            DateTime timeOfArrival,
            int? quantity,
            string orderNotFinished)
        {
            orderNumberField.Value = orderNumber;
            partNumberField.Value = partNumber;
            partRunIdField.Value = partRunId;
            supplierCodeField.Value = supplierCode;
            transactionCodeField.Value = transactionCode;
            dateOfArrivalField.Value = dateOfArrival;
            timeOfArrivalField.Value = timeOfArrival;
            quantityField.Value = quantity;
            orderNotFinishedField.Value = orderNotFinished;
        }

        public void SetValues(
            string orderNumber,
            string partNumber,
            DateTime dateOfArrival,
            int? quantity)
        {
            // The fields this overload doesn't take are given fixed values: an empty run id,
            // supplier code "ACQ", transaction code 2, DateTime.MinValue as the arrival time and
            // null for the not-finished flag.
            this.SetValues(
                orderNumber: orderNumber,
                partNumber: partNumber,
                partRunId: string.Empty,
                supplierCode: "ACQ",
                transactionCode: 2,
                dateOfArrival: dateOfArrival,
                timeOfArrival: DateTime.MinValue,
                quantity: quantity,
                orderNotFinished: null);
        }
    }
}
