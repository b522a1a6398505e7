/*
 * Defines the one-column closing record of the SLO20OFC layout. SegmentId has no default, so the
 * caller sets the tag that is written.
 */
using CsvHelper.Configuration;

namespace CyroNor.Drarotix.SLO20OFC
{
    public class END
    {
        #region Properties

        public string SegmentId { get; set; }

        #endregion Properties
    }

    public sealed class ENDMap : ClassMap<END>
    {
        #region Constructors

        public ENDMap()
        {
            Map(m => m.SegmentId).Index(0);
        }

        #endregion Constructors
    }
}
