/*
 * Record type codes whose names repeat their explicit values; declaration order differs from
 * numeric order, so _005 equals 5 despite following _303.
 */
namespace CyroNor.IxdeRa
{
    public enum RecordTypes
    {
        _001 = 1,
        _050 = 50,
        _150 = 150,
        _303 = 303,
        _005 = 5,
        _105 = 105,
        _205 = 205,
        _006 = 6,
        _106 = 106,
        _007 = 7,
        _008 = 8,
        _009 = 9,
        _109 = 109,
        _209 = 209,
        _013 = 13,
        _014 = 14,
        _015 = 15,
    }
}
