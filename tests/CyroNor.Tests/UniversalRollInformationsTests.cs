/*
 * Tests roll barcode parsing, both through the Rolls.Parse job and by calling
 * TryParseProductInformationsBarcode directly.
 */
using CyroNor.UniversalRollInformations;
using Xunit;

namespace CyroNor.Tests
{
    public class UniversalRollInformationsTests
    {
        [DbFact]
        public void ParseFindsTheRollsProductByPaperGrammageAndHeight() {
            using var db = new TestDatabase();
            // Products 101 and 103 share grammage 140 and height 1600 but are in different paper
            // types' ranges. Product 102 is in paper type 1's range but has height 2000.
            db.Sql(@"INSERT INTO PaperTypes (Id, ExternalCode) VALUES (1, 'KR-KL'), (2, 'XKL');
INSERT INTO Products (Id, Grammage, Dimension1) VALUES (101, 140, 1600), (102, 140, 2000), (103, 140, 1600);
INSERT INTO PaperTypeProductRanges (PaperTypeId, ProductId) VALUES (1, 102), (1, 101), (2, 103);");

            // The expected output reads the barcode as KL, 140, 1600, 1200 and 07500 (2+3+4+4+5 =
            // 18 characters). The supplier 0042 is the roll code's last four digits.
            var roll = Start.Run("Rolls.Parse", "00012345670042", "KL1401600120007500");
            // This barcode has 13 characters, so the length check rejects it before any lookup.
            var tooShort = Start.Run("Rolls.Parse", "00012345670042", "KL14016001200");

            Assert.Equal((0, "Roll 00012345670042: product 101, paper KL 140 g/m2 1600 mm, 1200 kg, 7500 m, supplier 0042"), (roll.ExitCode, roll.Output.Trim()));
            Assert.Equal((1, "String must be 18 characters length"), (tooShort.ExitCode, tooShort.Error.Trim()));
        }

        [Fact]
        public void EveryFieldOfTheBarcodeThatIsNotANumberIsReported() {
            // The barcode splits as KL, abc, 1600, x200 and 07500, so only the grammage and weight
            // fields fail.
            bool parsed = UniversalRollInformations.UniversalRollInformations.TryParseProductInformationsBarcode("KLabc1600x20007500",
                out string paperCode, out int grammage, out int height, out int weight, out int linearMeters, out string error);

            Assert.False(parsed);
            Assert.Equal(("KL", 1600, 7500), (paperCode, height, linearMeters));
            // Both errors are reported, joined by line breaks; carriage returns are removed so the
            // check works with either line ending.
            Assert.Equal("Cannot parse grammage\nCannot parse weight", error.Replace("\r", ""));
        }
    }
}
