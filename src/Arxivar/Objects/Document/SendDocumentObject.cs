/*
 * Builds the JSON body for profiling a transport document: a document part carrying upload buffer
 * ids plus a list of fields. The constructor passes its values to _buildDdtFields, which maps each
 * one onto a field with a target name, group, label and order. String values are truncated through
 * TextField and NumberField. Api creates this object from a ProductTransaction and serializes it
 * as is.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyroNor.Arxivar.Objects.Document
{
    public class SendDocumentObject
    {
        public Document document { get; set; }
        public List<Field> fields { get; set; }

        /// <summary>
        /// The nullable strings may be null; TextField turns null or empty values into an empty
        /// string.
        /// </summary>
        public SendDocumentObject(List<string> bufferIds,
            string holderCode,
            string holderName,
            string destinationName,
            string destinationCode,
            string destinationExternalCode,
            string address,
            string cityName,
            string cap,
            string province,
            string documentNumber,
            DateTime documentDate,
            string transactionTypeDescription,
            string transactionTypeCode,
            DateTime transportDateTime,
            string? tripDocumentNumber,
            string? carrierName,
            string? licensePlate,
            OriginFieldDTO originFieldDTO)
        {
            // bufferIds is stored as given; Api passes an empty list when no file is uploaded.
            document = new Document(bufferIds);
            fields = _buildDdtFields(holderCode,
                holderName,
                destinationName,
                destinationCode,
                destinationExternalCode,
                address,
                cityName,
                cap,
                province,
                documentNumber,
                documentDate,
                transactionTypeDescription,
                transactionTypeCode,
                transportDateTime,
                tripDocumentNumber,
                carrierName,
                licensePlate,
                originFieldDTO);
        }

        /// <summary>
        /// Entries are returned in listing order, which differs from their order values; each field
        /// carries its own order.
        /// </summary>
        private List<Field> _buildDdtFields(
            string holderCode,
            string holderName,
            string destinationName,
            string destinationCode,
            string destinationExternalCode,
            string address,
            string cityName,
            string cap,
            string province,
            string documentNumber,
            DateTime documentDate,
            string transactionTypeDescription,
            string transactionTypeCode,
            DateTime transportDateTime,
            string? tripDocumentNumber,
            string? carrierName,
            string? licensePlate,
            OriginFieldDTO originFieldDTO)
        {
            // Group 16 holds the holder entries, group 15 the destination entries, and 0 the rest.
            // The transport start is sent twice: once as a date field, and once as a decimal made
            // by formatting it as HH.mm with the invariant culture and parsing that back. So 14:05
            // becomes 14.05 and 09:30 becomes 9.30, where the dot is a literal separator, not a
            // fraction of an hour. Cap is cut to 5 characters and the plate to 50, and the origin
            // enum is sent as its integer value.
            return new List<Field>()
            {
                new TextField(holderCode, _numMaxChar: 100, 16,"TESTO9_3", "Codice intestatario", 1),
                new TextField(holderName, _numMaxChar: 100, 16,"TESTO12_3", "Intestatario", 2),
                new TextField(destinationName, _numMaxChar: 100, 15,"TESTO1_3", "Ragione sociale destino", 4),
                new TextField(destinationCode, _numMaxChar: 100, 15,"TESTO7_3", "Codice destino", 5),
                new TextField(destinationExternalCode, _numMaxChar: 100, 15,"TESTO8_3", "Codice destino esterno", 6),
                new TextField(address,_numMaxChar: 100, 0,"TESTO11_3", "Indirizzo", 8),
                new TextField(cityName, _numMaxChar: 100, 0,"TESTO6_3","Città", 9),
                new TextField(cap, _numMaxChar: 5, 0, "TESTO5_3", "Cap", 10),
                new TextField(province, _numMaxChar: 100, 0,"TESTO15_3", "Provincia", 11),
                new NumberField(documentNumber, 100, 0, "ProtocolloInterno" , "Numero", 12),
                new DateTimeField(documentDate, 0, "DATA2_3", "Data DDT", 13),
                new TextField(transactionTypeDescription, 100, 0, "TESTO17_3", "Tipologia", 16),
                new TextField(transactionTypeCode, 100, 0, "TESTO10_3", "Codice Tipologia", 17),
                new DateTimeField(transportDateTime, 0, "DATA3_3", "Data inizio trasporto", 14),
                new DecimalField(Convert.ToDecimal(transportDateTime.ToString("HH.mm", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture), 0, 2, "NUMERIC14_3", "Ora inizio trasporto", 15),
                new TextField(tripDocumentNumber, 100, 0, "TESTO13_3", "N° Viaggio", 17),
                new TextField(carrierName, 100, 0, "TESTO18_3", "Trasportatore", 18),
                new TextField(licensePlate, 50, 0, "TESTO16_3", "Targa", 19),
                new StandardField((int)originFieldDTO, "Origine", "Origine", 0, "OriginFieldDTO"),
                new StandardField(3, "DocumentType", "Classe documento", 0, "DocumentTypeFieldDTO")
            };
        }
    }
}
