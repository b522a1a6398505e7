/*
 * Forty-one input field names for a record, declared without explicit values. Each member's
 * integer value is therefore its zero-based position, so inserting or reordering a member changes
 * the number of every member after it.
 */
namespace CyroNor.Input
{
    public enum InputFieldNames
    {
        CODICE_DESTINATARIO,
        CODICE_CLIENTE,
        RAGIONE_SOCIALE_CLIENTE,
        TIPO_MESSAGGIO,
        CAUSALE_DI_SPEDIZIONE,
        NUMBOLLA,
        NUMRIGABOLLA,
        DATABOLLA,
        RIFERIMENTO_ORDINE_CLIENTE,
        RIFERIMENTO_RIGA_CLIENTE,
        RIFERIMENTO_CLIENTE,
        RIFARTICOLO_CLIENTE,
        DESCRIZIONE1,
        DESCRIZIONE2,
        DESCRIZIONE3,
        DIMENSIONE1MM,
        DIMENSIONE2MM,
        DIMENSIONE3MM,
        PESOMQ,
        UMQTA,
        QUANTITA_SPEDITA,
        NUMERO_COLLI_SPEDITI,
        UMPREZZO,
        QUANTITA_FATTURATA,
        VALUTA,
        PREZZO_UNITARIO,
        MM_REFILO_DA_ADDEBITARE,
        PERC_REFILO_DA_ADDEBITARE,
        PREZZO_SPESE_DA_FATT,
        PESO_UNIT_CONAI,
        N_COLLI_1_CONFEZIONAMENTO,
        CONTENENZA_1_CONFEZION,
        N_COLLI_2_CONFEZIONAMENTO,
        CONTENENZA_2_CONFEZION,
        N_COLLI_3_CONFEZIONAMENTO,
        CONTENENZA_3_CONFEZION,
        CERT_FSC,
        NOTA1,
        NOTA2,
        NOTA3,
        /// <summary>
        /// As the last of the 41 members, SALDO has the value 40.
        /// </summary>
        SALDO
    }
}
