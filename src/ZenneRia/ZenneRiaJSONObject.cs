/*
 * A flat record whose uppercase property names match the keys of a JSON row one to one, so a
 * serializer can fill it without mapping attributes. Dates, codes, units and descriptions are kept
 * as strings. QTY1, QTY2, PREZZO_UNIT and PREZZO_UNIT2 are longs, and AGENTE and NUM_COLLI are
 * ints, so these fields hold whole numbers only.
 */
namespace CyroNor.ZenneRia
{
    public class ZenneRiaJSONObject
    {
        public string COD_CLIENTE { get; set; }
        public string DATA_BOLLA { get; set; }
        public string NUM_BOLLA { get; set; }
        public int AGENTE { get; set; }
        public string COD_ART_CLI { get; set; }
        public string CAT_MERC { get; set; }
        public string QTY1_UM { get; set; }
        public long QTY1 { get; set; }
        public int NUM_COLLI { get; set; }
        public string QTY2_UM { get; set; }
        public long QTY2 { get; set; }
        public long PREZZO_UNIT { get; set; }
        public string DESC_ART { get; set; }
        public string DIMENSIONI { get; set; }
        public long PREZZO_UNIT2 { get; set; }
        public string FLAG_CONAI { get; set; }
        public string GRAMMATURA { get; set; }
        public string NOME_DEST { get; set; }
        public string IND_DEST { get; set; }
        public string CITTA_DEST { get; set; }
        public string COD_DEST { get; set; }
        public string NUMORD_CLI { get; set; }
        public string NUM_FATT { get; set; }
        public string DATA_FATT { get; set; }
        public string CERTIFICAZIONE { get; set; }
        public string NUMPOS_ORD_CLI { get; set; }
    }
}
