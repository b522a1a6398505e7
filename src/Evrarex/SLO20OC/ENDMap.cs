/*
 * Maps the END tag to column 0, defaulting to END on read.
 */
namespace CyroNor.Evrarex.SLO20OC;

using CsvHelper.Configuration;

public sealed class ENDMap : ClassMap<END>
{
    public ENDMap()
    {
        Map(m => m.SegmentId).Index(0).Default("END");
    }
}
