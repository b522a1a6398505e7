/*
 * Twenty-six column names, all starting with P, declared without explicit values. Each member's
 * integer value is its zero-based position, from PRUC at 0 to PTCED at 25.
 */
namespace CyroNor.WELTEZO
{
    public enum WELTEZOTable
    {
        PRUC,
        PFECHA,
        PNGUIA,
        PCFINC,
        PNFINC,
        PNORDE,
        PTORDE,
        PPLACA,
        PTRANS,
        PDENTR,
        PCAITM,
        PDAITM,
        PCSOLI,
        PCDESP,
        PFDESP,
        PFDIFE,
        PFHSAL,
        POBSER,
        PNVIAJ,
        PCALIC,
        PESTAD,
        PFHPED,
        PNDOCU,
        PTDOCU,
        PTNBUQ,
        PTCED
    }
}
