/*
 * Holds one line of a document with its header data, and derives extra values from packed fields
 * on first read. CodDestSada is split on '|' into a client code and a destination code. Lotto is
 * split into an order number and a two-digit order-line number. Each derived value is cached once
 * it is non-blank.
 */
using ERP.Database;
using System;
using System.Collections.Generic;

namespace CyroNor.Pelvinex
{
    public class PelvinexItem
    {
        public string Causale { get; set; }

        public string NumDoc_Cli { get; set; }

        public DateTime? DataInvio { get; set; }

        public DateTime DataDocumento { get; set; }

        public string NoteDoc { get; set; }

        public int PrgRiga { get; set; }

        public int TypeR { get; set; }

        public string Codart { get; set; }

        public string Descart { get; set; }

        public string Um1 { get; set; }

        public decimal Qtà1 { get; set; }

        public string Lotto { get; set; }

        public TransactionType TransactionType { get; set; }

        public int RigaOrdine { get; set; }

        public string CodDestSada { get; set; }

        private string _codiceCliente;
        /// <summary>
        /// Takes the text before the first '|' in CodDestSada, so "C01|D07" gives "C01", and a
        /// value with no '|' is returned whole.
        /// </summary>
        public string CodiceCliente
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(CodDestSada) &&
                    string.IsNullOrWhiteSpace(_codiceCliente))
                {
                    var codDestSadaSplitted = CodDestSada.Split('|');
                    if (codDestSadaSplitted.Length > 0)
                    {
                        _codiceCliente = codDestSadaSplitted[0];
                    }
                }

                return _codiceCliente;
            }
        }

        private string _codiceDestino;
        /// <summary>
        /// Takes the text between the first and second '|'. With "C01|D07" it gives "D07", and with
        /// no '|' it stays null and is recomputed on each read.
        /// </summary>
        public string CodiceDestino
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(CodDestSada) &&
                    string.IsNullOrWhiteSpace(_codiceDestino))
                {
                    var codDestSadaSplitted = CodDestSada.Split('|');
                    if (codDestSadaSplitted.Length > 1)
                    {
                        _codiceDestino = codDestSadaSplitted[1];
                    }
                }

                return _codiceDestino;
            }
        }

        private string _numeroDocOrdine;
        public string NumeroDocOrdine {
            get
            {
                if (!string.IsNullOrWhiteSpace(Lotto) &&
                    string.IsNullOrWhiteSpace(_numeroDocOrdine))
                {
                    _numeroDocOrdine = Lotto.Substring(0, Lotto.Length - 2);
                    RigaOrdine = int.Parse(Lotto.Substring(Lotto.Length-2,2));
                }

                return _numeroDocOrdine;
            }
        }




        private List<string> _errors;
        /// <summary>
        /// Created on first read, so callers can add to it without a null check.
        /// </summary>
        public List<string> Errors
        {
            get
            {
                if(_errors == null)
                {
                    _errors = new List<string>();
                }
                return _errors;
            }
        }
    }
}
