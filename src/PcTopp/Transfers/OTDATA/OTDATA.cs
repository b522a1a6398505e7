using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.ComboBoxItems;
using ERP.Domain.Utilities.String;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CyroNor.PcTopp.Transfers.OTDATA
{
    /// <summary>
    /// Builds one fixed-width production order record, plus optional comment lines, for a
    /// production order row and appends it to the shared Otdata exchange file. Every field goes
    /// through _padChars, so each field's width comes from the length lists below, looked up by the
    /// enum value.
    /// </summary>
    public class OTDATA
    {
        #region costanti

        private static string _dontCareDidntAskChar = "@"; // CHAR PER NON CURARSI DI COSA VIENE DOPO

        /// <summary>
        /// Widths in the order the fields are written, indexed by OTDATA_OrderFields. An entry must
        /// never be added, removed or moved without the same change to the enum, or every later
        /// field reads the wrong width. The last entry, 923, has no enum member and is not counted
        /// in _delete.
        /// </summary>
        private static List<int> _orderFieldsLenght = new List<int>
        {
            001,    // 001_TRANSACTION
            010,    // 002_ORDERNUMBER
            004,    // 003_PARTNUMBER
            010,    // 004_SPECNUMBER
            008,    // 005_DUEDATE
            001,    // 006_DATECODE
            024,    // 007_CUSTOMERNAME
            012,    // 008_BOARDGRADE
            003,    // 009_CODEFORFORMATCHANGES
            004,    // 010_WIDTH
            004,    // 011_LENGTH
            006,    // 012_ORDEREDQUANTITY1
            006,    // 013_ORDEREDQUANTITY2
            002,    // 014_OVERRUNTOLERANCE
            001,    // 015_MAXNUMBEROUTCORRUGATOR
            001,    // 016_NOTRIMONTHECORRUGATOR
            048,    // 017_SCORES1
            011,    // 018_SPECIALSCORES
            012,    // 019_TEARTAPES
            050,    // 020_SPECIALINSTRUCTIONS
            006,    // 021_CORRUGATORCODE
            006,    // 022a_MACHINE
            002,    // 022b_NOOUTSONMACHINE
            004,    // 022c_RUNTIMEMACHINE
            010,    // 023_CUTTINGDIE
            001,    // 024_CONVERSIONSTEPNUMBEROFMACHINEDIECUT
            010,    // 025_PRINTINGDIE
            020,    // 026_INKCOLORCODE
            001,    // 027_CONVERSIONSTEPNUMBEROFMACHINEPRINT
            045,    // 028_SPECIALINSTRUCTION
            001,    // 029_CONVERSIONSTEPNUMBERINSTRUCTION
            020,    // 030_TEXTONPALLETLABEL1
            020,    // 030_TEXTONPALLETLABEL2
            020,    // 030_TEXTONPALLETLABEL3
            010,    // 031_CUSTOMERORDERNUMBER
            018,    // 032_INTERIORMEASUREMENT
            003,    // 033_TOTALPALLETHEIGHT
            006,    // 034_PALLETTYPE
            009,    // 035_PALLETSIZE
            005,    // 036_WRAPPING
            005,    // 037_STRAPPING
            005,    // 038_PROTECTION
            001,    // 039_LABELTYPE
            001,    // 040_NLABELPERPALLET
            005,    // 041_QUANTITYPERPALLET
            003,    // 042_QUANTITYPERBUNDLE
            006,    // 043_CUSTOMERNUMBER
            005,    // 044_BOXCERTIFICATESTAMP
            005,    // 045_UNUSED
            070,    // 046_SPECIALMATERIALCOMBINATION
            001,    // 047_NUMBEROFPALLETSPERUNIT
            001,    // 048_NUMBEROFSTACKSPERPALLET
            004,    // 049_OVERALLDIMENSIONWIDTH
            004,    // 050_OVERALLDIMENSIONLENGTH
            006,    // 051_PALLETIZINGPATTERN
            006,    // 052_POSTCODE
            030,    // 053_01_RAGIONESOCIALECLIENTE
            030,    // 053_02_INDIRIZZOCLIENTE
            030,    // 053_03_CITTACLIENTE
            020,    // 053_04_RIFERIMENTOORDINECLIENTE
            030,    // 053_05_QUALITÀORDINATA
            006,    // 053_06_NORDINEFORNITORE
            002,    // 053_07_GIORNOORDINE
            002,    // 053_08_MESEORDINE
            025,    // 053_09_FORNITOREZENNERIA
            020,    // 053_10_PALLETDESCRIZIONEESTESA
            049,    // 053_11_1_DESCRIZIONEARTICOLO
            006,    // 054_SALESAGENTCODE
            001,    // 055_CAPACITYRESERVATIONCODE
            120,    // 056_INKCOLOURNAMES
            036,    // 057_INKCONSUMPTION
            001,    // 058_NUMBEROFINKCOLORS
            020,    // 059_BOXSTYLE
            020,    // 060_GLUESTYLE
            030,    // 061_SCORECONVERSIONMACHINE
            001,    // 062_BOARDGRADECHANGENOTALLOWED
            032,    // 063_SCORES_PART2
            008,    // 064_SPECIALSCORE_PART2
            006,    // 065_TYPEPALLETSONTOP
            009,    // 066_SIZEPALLETONTOP
            001,    // 067_NUMBERPALLETONTOP
            001,    // 068_NUMBEROFIDENTICALPIECES
            001,    // 069_PRINTINGDIEAVAILABILITY
            008,    // 070_DATEOFPRINTINGDIE
            001,    // 071_CUTTINGDIEAVAILABILITY
            008,    // 072_DATEOFCUTTINGDIEAVAILABILITY
            001,    // 073_BLOCKEDFORPLANNINGREASONS
            001,    // 074_BLOCKEDFORSALESREASON
            001,    // 075_PRIORITY
            048,    // 076_ADDITIONALCONVERSIONINFORMATION
            004,    // 077_DELIVERYTIME
            001,    // 078_FIRSTRUN
            001,    // 079_RERUN
            001,    // 080_ONECORRUGATOR
            002,    // 081_NUMBEROFDIFFERENTLABELPERPALLET
            025,    // 082_RESERVED
            150,    // 083_01_NOTACOMMESSA
            090,    // 083_04_NOTACONF
            003,    // 083_07_PACCHI
            003,    // 083_08_STRATI
            008,    // 083_09_COMMESSA
            002,    // 083_10_CATEGORIAMERCEOLOGICA
            020,    // 083_11_CODICEARTICOLOCLIENTE
            050,    // 083_12_POSTER1
            010,    // 083_13_BRIBENOR
            050,    // 083_14_POSTER2
            050,    // 083_15_NOTACONF4
            302,    // 099_TUTTOILRESTO
            923
        };

        /// <summary>
        /// Widths for comment lines, indexed by OTDATA_OrderCommentFields. A comment line is 1 + 10
        /// + 4 + 80 header characters plus up to 100 text characters, so 195 in total. The first
        /// entry is never written because _addCommentHeader starts with field 03.
        /// </summary>
        public static List<int> _orderCommentFieldsLength = new List<int>()
        {
            001,    // _01_NOT_USED
            001,    // 087_01_TRANSACTION_ID
            010,    // 088_COMMENT_GROUP_ORDERNUMBER
            004,    // 089_COMMENT_GROUP_PARTNUMBER
            080,    // 090_DESTINATIONS
            100     // 091_COMMENTTEXT
        };

        #endregion costanti

        #region enums

        /// <summary>Field Order 'Otdata.ini'</summary>
        public enum OTDATA_OrderFields
        {
            _001_Transaction = 0, // FISSO = codice azione
            _002_OrderNumber = 1, // FISSO = numero documento ordine
            _003_PartNumber = 2, // FISSO = riga
            _004_SpecNumber = 3, // FISSO = articolo
            _005_DueDate = 4, // FISSO = data consegna
            _006_DateCode = 5, // FISSO = codice modalità di consegna (se diverso da "N")
            _007_CustomerName = 6, // FISSO = cliente
            _008_BoardGrade = 7, // FISSO = onda / "TESO" / "FOR"
            _009_CodeForFormatChanges = 8, // blank
            _010_Width = 9, // FISSO = larghezza foglio
            _011_Length = 10, // FISSO = lunghezza foglio
            _012_OrderedQuantity1 = 11, // FISSO = quantità riga ordine di vendita
            _013_OrderedQuantity2 = 12, // FISSO = quantità
            _014_OverrunTolerance = 13, // blank
            _015_MaxNumberOutCorrugator = 14, // blank
            _016_NoTrimOntheCorrugator = 15, // blank
            _017_Scores1 = 16, // blank
            _018_SpecialScores = 17, // blank
            _019_Teartapes = 18, // blank
            _020_SpecialInstructions = 19, // blank
            _021_CorrugatorCode = 20, // FISSO = "ACQ" se acquisto, altrimenti "---"
            _022a_Machine = 21, // FISSO codice macchina (fasi 1-6)
            _022b_NooutsOnMachine = 22, // FISSO numero uscite macchina
            _022c_RunTimeMachine = 23, // blank
            _023_CuttingDie = 24, // FISSO codice fustella
            _024_ConversionStepNumberOfMachineDieCut = 25, // FISSO numero macchina
            _025_PrintingDie = 26, // FISSO codice clichè
            _026_InkColorCode = 27, // FISSO codici colore
            _027_ConversionStepNumberOfMachinePrint = 28, // blank
            _028_SpecialInstruction = 29, // blank
            _029_ConversionStepNumberInstruction = 30, // blank 
            _030_TextOnPalletLabel1 = 31, // FISSO riferimento articolo cliente
            _030_TextOnPalletLabel2 = 32, // FISSO riferimento articolo cliente
            _030_TextOnPalletLabel3 = 33, // FISSO riferimento articolo cliente
            _031_CustomerOrderNumber = 34, // FISSO riferimento cliente
            _032_InteriorMeasurement = 35, // FISSO misura interno
            _033_TotalPalletHeight = 36, // FISSO altezza pallet (da prendere da "Bom > BomRouting > PalletOverallHeight")
            _034_PalletType = 37, // FISSO codice pallet (da prendere da "Bom > BomRouting > PalletType > Code")
            _035_PalletSize = 38, // blank
            _036_Wrapping = 39, // blank
            _037_Strapping = 40, // blank
            _038_Protection = 41, // blank
            _039_LabelType = 42, // FISSO da prendere da "Bom > BomDetail > StandardLabelType"
            _040_NLabelPerPallet = 43, // FISSO da prendere da "Bom > BomDetail > StandardLabelQuantity"
            _041_QuantityPerPallet = 44, // FISSO da prendere da "Bom > BomRouting > QuantityPerPallet"
            _042_QuantityPerBundle = 45, // FISSO da prendere da "Bom > BomRouting > QuantityPerBundle"
            _043_CustomerNumber = 46, // FISSO codice cliente
            _044_BoxCertificateStamp = 47, // Blank
            _045_Unused = 48, // Blank
            _046_SpecialMaterialCombination = 49, // Blank
            _047_NumberOfPalletsPerUnit = 50, // Blank
            _048_NumberOfStacksPerPallet = 51, // Blank
            _049_OverallDimensionWidth = 52, // Blank
            _050_OverallDimensionLength = 53, // Blank
            _051_PalletizingPattern = 54, // Blank
            _052_PostCode = 55, // FISSO cap cliente
            _053_01_RagioneSocialeCliente = 56, // FISSO ragione sociale cliente
            _053_02_IndirizzoCliente = 57, // FISSO indirizzo cliente
            _053_03_CittaCliente = 58, // FISSO città cliente
            _053_04_RiferimentoOrdineCliente = 59, // FISSO riferimento ordine cliente + riga + data
            _053_05_QualitàOrdinata = 60, // FISSO descrizione qualità
            _053_06_NOrdineFornitore = 61, // da prendere da riferimento ordine di acquisto corrente
            _053_07_GiornoOrdine = 62, // da prendere da riferimento ordine di acquisto corrente
            _053_08_MeseOrdine = 63, // da prendere da riferimento ordine di acquisto corrente
            _053_09_FornitoreZenneria = 64, // da prendere da riferimento ordine di acquisto corrente
            _053_10_PalletDescrizioneEstesa = 65, // da prendere da "Bom > BomRouting > PalletType > Description1"
            _053_11_1_DescrizioneArticolo = 66, // da prendere da "Product > Description1"
            _054_SalesAgentCode = 67, // blank
            _055_CapacityReservationCode = 68, // blank
            _056_InkColourNames = 69, // FISSO descrizione colori da prendere da: Bom > BomRouting > BomRoutingMaterials > (Product.ProductGroup.Material.ProductTypeId == ComboBoxItems.ProductGroupProductTypes.Color)
            _057_InkConsumption = 70, // Blank
            _058_NumberOfInkColors = 71, // FISSO numero di fasi con colori (Bom > BomRouting > BomRoutingMaterials) > (Product.ProductGroup.Material.ProductTypeId == ComboBoxItems.ProductGroupProductTypes.Color)
            _059_BoxStyle = 72, // Blank
            _060_GlueStyle = 73, // Blank
            _061_ScoreConversionMachine = 74, // Blank
            _062_BoardGradeChangeNotAllowed = 75, // Blank
            _063_Scores_part2 = 76, // Blank
            _064_SpecialScore_part2 = 77, // Blank
            _065_TypePalletsOnTop = 78, // Blank
            _066_SizePalletOnTop = 79, // Blank
            _067_NumberPalletOnTop = 80, // Blank
            _068_NumberOfIdenticalPieces = 81, // Blank
            _069_PrintingDieAvailability = 82, // Blank
            _070_DateofPrintingDie = 83, // Blank
            _071_CuttingDieAvailability = 84, // Blank
            _072_DateOfCuttingDieAvailability = 85, // Blank
            _073_BlockedForPlanningReasons = 86, // Blank
            _074_BlockedForSalesReason = 87, // Blank
            _075_Priority = 88, // Blank
            _076_AdditionalConversionInformation = 89, // Blank
            _077_DeliveryTime = 90, // Blank
            _078_FirstRun = 91, // FISSO da prendere da "Bom > BomDetail > IsFirstProduction"
            _079_ReRun = 92, // Blank
            _080_OneCorrugator = 93, // Blank
            _081_NumberOfDifferentLabelPerPallet = 94, // Blank
            _082_Reserved = 95, // Blank
            _083_01_NotaCommessa = 96, // FISSO: "Bom > Notes del tipo "Scheda: Note generali" (Bom.Id = Notes.TableRecordId)
            _083_04_NotaConf = 97, // FISSO: "Bom > Notes del tipo "Scheda: Note confezionamento" (Bom.Id = Notes.TableRecordId)
            _083_07_Pacchi = 98, // FISSO da "Bom > BomRouting > BundlesPerLayer"
            _083_08_Strati = 99, // FISSO da "Bom > BomRouting > LayersPerPallet"
            _083_09_Commessa = 100, // Blank
            _083_10_CategoriaMerceologica = 101, // Blank
            _083_11_CodiceArticoloCliente = 102, // FISSO nome allegato "Schede cliente", altrimenti "Product > Description1" (max 20 caratteri)
            _083_12_Poster1 = 103, // Blank
            _083_13_Bribenor = 104, // Blank
            _083_14_Poster2 = 105, // Blank
            _083_15_NotaConf4 = 106, // FISSO "Bom > Notes del tipo "Scheda: Note confezionamento" (Bom.Id = Notes.TableRecordId)
            _099_TUTTOILRESTO = 107, // Blank
        }

        /// <summary>Field OrderComment 'Otdata.ini'</summary>
        public enum OTDATA_OrderCommentFields
        {
            _01_TransactionID = 0, // FISSO --> 2
            _02_Transaction = 1, // FISSO --> C
            _03_OrderNumber = 2, // FISSO --> numero documento ordine
            _04_PartNumber = 3, // FISSO --> riga
            _05_Destinations = 4, // FISSO --> CNVS
            _06_CommentText = 5 // FISSO --> note della scheda bom (escluse le note di acquisto)
        }

        /// <summary>
        /// The member's integer value is written as the one-character transaction field, for
        /// example Insert = 1 and Delete = 3. Reordering or inserting members changes the codes
        /// sent, and a member past 9 would be cut to its first digit.
        /// </summary>
        public enum OTDATA_Actions
        {
            // Inserisce se non esiste, altrimeti lo integra
            InsertUpdate,

            // Insert
            Insert,

            // Update
            Update,

            // Delete
            Delete,

            // Dont care didnt ask
            DontCareDidntAsk,

            // Update
            UpdateWithChecks,

            // Comment
            Comment
        }

        #endregion enums

        #region public
        /// <summary>
        /// Entry point. It returns true only when a record was appended to the file. It returns
        /// false when the row is missing, when it has a JobRowNumber above zero, or when the action
        /// is DontCareDidntAsk or Comment.
        /// </summary>
        public static bool ParseAndCreateFile(int productionOrderRowId, OTDATA_Actions action, ErpDatabaseContainer dbContext)
        {
            // The Includes load what the record reads from the row: deliveries and their mode for
            // field 06, the product, routing machines for fields 22, and the customer city for
            // field 053_03.
            var productionOrderRowItem = dbContext.ProductionOrderRows
                .Include("Order.SalesOrderRows.Deliveries.DeliveryMode")
                .Include("Product")
                .Include("ProductionOrderRowRoutings.Machine")
                .Include("Order.Customer.City")
                .Where(x => x.Id == productionOrderRowId).FirstOrDefault();

            // A row with a JobRowNumber is never sent. The null-conditional makes a missing row
            // compare as false, so the null check below still applies.
            if (productionOrderRowItem?.JobRowNumber > 0) return false;

            if (productionOrderRowItem != null)
            {
                var filePath = string.Empty;

                switch (action)
                {
                    // Insert and InsertUpdate write the same record; only the action digit
                    // differs. The isUpdate flag passed by the update cases is not read by
                    // _insertOrUpdate.
                    case OTDATA_Actions.InsertUpdate:
                        filePath = _insertOrUpdate(productionOrderRowItem, action, dbContext);
                        break;
                    case OTDATA_Actions.Insert:
                        filePath = _insertOrUpdate(productionOrderRowItem, action, dbContext);
                        break;
                    case OTDATA_Actions.Update:
                        filePath = _insertOrUpdate(productionOrderRowItem, action, dbContext, true);
                        break;
                    case OTDATA_Actions.Delete:
                        filePath = _delete(productionOrderRowItem, action, dbContext);
                        break;
                    case OTDATA_Actions.UpdateWithChecks:
                        filePath = _insertOrUpdate(productionOrderRowItem, action, dbContext, true);
                        break;
                    default:
                        return false;
                }

                // _insertOrUpdate and _delete return the file path after writing, or an empty
                // string when they refused the action.
                return !string.IsNullOrWhiteSpace(filePath);
            }

            return false;
        }
        #endregion public

        #region private
        /// <summary>
        /// Writes every order field in list order, then any comment lines, then the line break that
        /// ends the record. Preconditions: an undeleted BOM for the product, at least one BOM
        /// routing, a sales order row with the same RowNumber, and a customer with a city. Without
        /// them a null access throws before anything is written.
        /// </summary>
        private static string _insertOrUpdate(ProductionOrderRow productionOrderRowItem, OTDATA_Actions action, ErpDatabaseContainer dbContext, bool isUpdate = false)
        {
            if (action == OTDATA_Actions.Comment || action == OTDATA_Actions.Delete) return string.Empty;

            StringBuilder stringBuilder = new StringBuilder();

            // The sales order row is matched on RowNumber. Its shipping date, deliveries and
            // quantity feed fields 05, 06 and 12.
            var salesOrderRow = productionOrderRowItem.Order.SalesOrderRows.Where(x => x.RowNumber == productionOrderRowItem.RowNumber).FirstOrDefault();

            // Only the first undeleted BOM of the product is used. The Includes cover quality,
            // flute, pallet type, machines and the material types tested for cutters, clichés and
            // colours.
            var bom = dbContext.Boms
                .Include("BomDetail.ProductionQuality.FluteDefinition")
                .Include("BomComponents.BomRouting.PalletType")
                .Include("BomComponents.BomRouting.Machine")
                .Include("BomComponents.BomRouting.BomRoutingMaterials.Product.ProductGroup.Material")
                .Where(x => !x.IsDeleted && x.ProductId == productionOrderRowItem.ProductId).FirstOrDefault();

            // Routing steps are sorted by Sequence, so FirstOrDefault below picks the earliest
            // step and LastOrDefault picks the last step. The last step supplies all the pallet
            // and packing fields.
            var bomRouting = bom.BomComponents.Where(x => !x.IsDeleted && x.BomRouting != null).Select(x => x.BomRouting).OrderBy(x => x.Sequence).ToList();

            // Tipo di ordine 01
            stringBuilder.Append(((int)action).ToString());

            // Tipo di ordine 02
            stringBuilder.Append(_padChars(OTDATA_OrderFields._002_OrderNumber, productionOrderRowItem.Order.DocumentNumber));

            // Tipo di ordine 03
            stringBuilder.Append(_padChars(OTDATA_OrderFields._003_PartNumber, (productionOrderRowItem.RowNumber + 1).ToString("00")));

            // Tipo di ordine 04
            stringBuilder.Append(_padChars(OTDATA_OrderFields._004_SpecNumber, productionOrderRowItem.Product.Code));

            // Tipo di ordine 05
            stringBuilder.Append(_padChars(OTDATA_OrderFields._005_DueDate, salesOrderRow.ShippingDate.ToString("ddMMyyyy")));

            // Tipo di ordine 06
            stringBuilder.Append(_padChars(OTDATA_OrderFields._006_DateCode, salesOrderRow.Deliveries.Any(x => !x.IsDeleted) && salesOrderRow.Deliveries.FirstOrDefault(x => !x.IsDeleted).DeliveryMode.Code != "N" ? salesOrderRow.Deliveries.FirstOrDefault(x => !x.IsDeleted).DeliveryMode.Code : string.Empty));

            // Tipo di ordine 07
            stringBuilder.Append(_padChars(OTDATA_OrderFields._007_CustomerName, productionOrderRowItem.Order.Customer.Name1));

            // Tipo di ordine 08
            if (bom.BomDetail.ProductionQuality.Type == QualityType.Fodera)
            {
                // A Fodera quality always sends "TESO", whatever the routing mode.
                stringBuilder.Append(_padChars(OTDATA_OrderFields._008_BoardGrade, "TESO"));
            }
            else if ((bom.BomDetail.ProductionQuality.Type == QualityType.Standard || productionOrderRowItem.ProductionOrderRowRoutingsModeId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductionOrderRowRoutingsModes:PurchaseCarton"))
                && bom.BomDetail.ProductionQuality.FluteId != null)
            {
                // Standard quality, or a purchased carton, sends the flute only when a flute is
                // set. Otherwise the check falls through to the customer-supplied and blank cases.
                stringBuilder.Append(_padChars(OTDATA_OrderFields._008_BoardGrade, bom.BomDetail.ProductionQuality.FluteDefinition?.Flute ?? string.Empty));
            }
            else if (productionOrderRowItem.ProductionOrderRowRoutingsModeId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductionOrderRowRoutingsModes:CustomerSupplied"))
            {
                stringBuilder.Append(_padChars(OTDATA_OrderFields._008_BoardGrade, "FOR"));
            }
            else
            {
                // Any other case leaves the four characters blank, so the record keeps its width.
                stringBuilder.Append(_padChars(OTDATA_OrderFields._008_BoardGrade, string.Empty));
            }

            // Tipo di ordine 09
            stringBuilder.Append(_padChars(OTDATA_OrderFields._009_CodeForFormatChanges, string.Empty));

            // Tipo di ordine 10
            stringBuilder.Append(_padChars(OTDATA_OrderFields._010_Width, bom.BomDetail.SheetWidth));

            // Tipo di ordine 11
            stringBuilder.Append(_padChars(OTDATA_OrderFields._011_Length, bom.BomDetail.SheetLength));

            // Tipo di ordine 12
            stringBuilder.Append(_padChars(OTDATA_OrderFields._012_OrderedQuantity1, (int)salesOrderRow.Quantity));

            // Tipo di ordine 13
            stringBuilder.Append(_padChars(OTDATA_OrderFields._013_OrderedQuantity2, (int)productionOrderRowItem.Quantity));

            // Tipo di ordine 14
            stringBuilder.Append(_padChars(OTDATA_OrderFields._014_OverrunTolerance, string.Empty));

            // Tipo di ordine 15
            stringBuilder.Append(_padChars(OTDATA_OrderFields._015_MaxNumberOutCorrugator, string.Empty));

            // Tipo di ordine 16
            stringBuilder.Append(_padChars(OTDATA_OrderFields._016_NoTrimOntheCorrugator, string.Empty));

            // Tipo di ordine 17 
            stringBuilder.Append(_padChars(OTDATA_OrderFields._017_Scores1, string.Empty.PadLeft(_orderFieldsLenght[(int)OTDATA_OrderFields._017_Scores1], '0')));

            // Tipo di ordine 18
            stringBuilder.Append(_padChars(OTDATA_OrderFields._018_SpecialScores, string.Empty));

            // Tipo di ordine 19
            stringBuilder.Append(_padChars(OTDATA_OrderFields._019_Teartapes, string.Empty.PadLeft(_orderFieldsLenght[(int)OTDATA_OrderFields._019_Teartapes], '0')));

            // Tipo di ordine 20
            stringBuilder.Append(_padChars(OTDATA_OrderFields._020_SpecialInstructions, string.Empty));

            // Tipo di ordine 21
            if (productionOrderRowItem.ProductionOrderRowRoutingsModeId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductionOrderRowRoutingsModes:PurchaseCarton")
                || productionOrderRowItem.ProductionOrderRowRoutingsModeId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductionOrderRowRoutingsModes:PurchaseFinishedGood"))
            {
                // Purchased cartons and purchased finished goods both send "ACQ". Everything else
                // sends "---".
                stringBuilder.Append(_padChars(OTDATA_OrderFields._021_CorrugatorCode, "ACQ"));
            }
            else
            {
                stringBuilder.Append(_padChars(OTDATA_OrderFields._021_CorrugatorCode, "---"));
            }

            // Tipo di ordine 22
            for (var i = 1; i <= 6; i++)
            {
                // Steps 1 to 6 are written in turn. Each occupies 6 + 2 + 4 characters, so the
                // machine block is always 72 characters even though the list holds the three
                // widths only once. A missing step keeps its place as blanks.
                var routing = productionOrderRowItem.ProductionOrderRowRoutings.Where(x => !x.IsDeleted && x.Sequence == i).FirstOrDefault();

                // NumberOut is formatted "00", so 3 outs become "03".
                if (routing != null)
                {
                    // This requires the routing's Machine to be loaded, which the Include on the
                    // row provides.
                    stringBuilder.Append(_padChars(OTDATA_OrderFields._022a_Machine, routing.Machine.Code));
                    stringBuilder.Append(_padChars(OTDATA_OrderFields._022b_NooutsOnMachine, routing.NumberOut.ToString("00")));
                    stringBuilder.Append(_padChars(OTDATA_OrderFields._022c_RunTimeMachine, string.Empty));
                }
                else
                {
                    stringBuilder.Append(_padChars(OTDATA_OrderFields._022a_Machine, string.Empty));
                    stringBuilder.Append(_padChars(OTDATA_OrderFields._022b_NooutsOnMachine, string.Empty));
                    stringBuilder.Append(_padChars(OTDATA_OrderFields._022c_RunTimeMachine, string.Empty));
                }
            }

            // The cutter comes from the first routing step, in Sequence order, that has an
            // undeleted cutter material. CutterMachine is that step's Sequence, written as one
            // digit in field 24.
            var bomRoutingCutterMaterial = bomRouting.Where(x => x.BomRoutingMaterials.Any(y => !y.IsDeleted && y.Product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.Cutter))
                .Select(x => new
                {
                    Cutter = x.BomRoutingMaterials.Where(y => !y.IsDeleted && y.Product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.Cutter).Select(y => y.Product.Code).FirstOrDefault(),
                    CutterMachine = x.Sequence
                })
                .FirstOrDefault();

            // Tipo di ordine 23
            stringBuilder.Append(_padChars(OTDATA_OrderFields._023_CuttingDie, bomRoutingCutterMaterial?.Cutter ?? string.Empty));

            // Tipo di ordine 24
            stringBuilder.Append(_padChars(OTDATA_OrderFields._024_ConversionStepNumberOfMachineDieCut, bomRoutingCutterMaterial?.CutterMachine.ToString("0") ?? string.Empty));

            // Tipo di ordine 26            
            var stereo = dbContext.Attachments.Where(x => !x.IsDeleted && x.AttachmentType.Name == "Grafiche" && x.TableRecordId == bom.Id).Select(x => x.Name).FirstOrDefault();

            // Like the cutter, the cliché comes from the first step with an undeleted cliché
            // material. Colors concatenates that same step's colour codes with no separator and is
            // later cut to the 20 characters of field 26.
            var bomRoutingCliche = bomRouting.Where(x => x.BomRoutingMaterials.Any(y => !y.IsDeleted && y.Product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.Cliche))
                .Select(x => new
                {
                    Stereo = x.BomRoutingMaterials.Where(y => !y.IsDeleted && y.Product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.Cliche).Select(y => y.Product.Code).FirstOrDefault(),
                    StereoMachine = x.Sequence,
                    Colors = string.Join(string.Empty, x.BomRoutingMaterials.Where(y => !y.IsDeleted && y.Product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.Color).Select(y => y.Product.Code).ToList())
                })
                .FirstOrDefault();

            // Tipo di ordine 25
            stringBuilder.Append(_padChars(OTDATA_OrderFields._025_PrintingDie, string.IsNullOrWhiteSpace(stereo) ? bomRoutingCliche?.Stereo ?? string.Empty : stereo.Substring(0, Math.Min(10, stereo.Length))));

            // Tipo di ordine 26            
            stringBuilder.Append(_padChars(OTDATA_OrderFields._026_InkColorCode, bomRoutingCliche?.Colors ?? string.Empty));

            // Tipo di ordine 27
            stringBuilder.Append(_padChars(OTDATA_OrderFields._027_ConversionStepNumberOfMachinePrint, string.Empty));

            // Tipo di ordine 28
            stringBuilder.Append(_padChars(OTDATA_OrderFields._028_SpecialInstruction, string.Empty));

            // Tipo di ordine 29
            stringBuilder.Append(_padChars(OTDATA_OrderFields._029_ConversionStepNumberInstruction, string.Empty));

            // Tipo di ordine 30.1/2/3
            var productCustomerReference = dbContext.ProductCustomerReferences
                .Where(x => !x.IsDeleted && x.ProductId == productionOrderRowItem.ProductId && x.CustomerId == productionOrderRowItem.Order.CustomerId)
                .Select(x => x.Reference)
                .FirstOrDefault();
            // The same customer product reference fills all three label lines. Each copy is cut to
            // 20 characters.
            stringBuilder.Append(_padChars(OTDATA_OrderFields._030_TextOnPalletLabel1, productCustomerReference ?? string.Empty));
            stringBuilder.Append(_padChars(OTDATA_OrderFields._030_TextOnPalletLabel2, productCustomerReference ?? string.Empty));
            stringBuilder.Append(_padChars(OTDATA_OrderFields._030_TextOnPalletLabel3, productCustomerReference ?? string.Empty));

            // Tipo di ordine 31
            stringBuilder.Append(_padChars(OTDATA_OrderFields._031_CustomerOrderNumber, productionOrderRowItem.CustomerReference ?? string.Empty));

            // Tipo di ordine 32
            stringBuilder.Append(_padChars(OTDATA_OrderFields._032_InteriorMeasurement, $"{bom.BomDetail.BoxInternalWidth} x {bom.BomDetail.BoxInternalLength} x {bom.BomDetail.BoxInternalHeight}"));

            // Tipo di ordine 33
            stringBuilder.Append(_padChars(OTDATA_OrderFields._033_TotalPalletHeight, bomRouting.LastOrDefault().PalletOverallHeight.GetValueOrDefault() / 10)); // Il valore deve essere x10

            // Tipo di ordine 34
            stringBuilder.Append(_padChars(OTDATA_OrderFields._034_PalletType, bomRouting.LastOrDefault().PalletType?.Code ?? string.Empty));

            // Tipo di ordine 35
            stringBuilder.Append(_padChars(OTDATA_OrderFields._035_PalletSize, string.Empty));

            // Tipo di ordine 36
            stringBuilder.Append(_padChars(OTDATA_OrderFields._036_Wrapping, string.Empty));

            // Tipo di ordine 37
            stringBuilder.Append(_padChars(OTDATA_OrderFields._037_Strapping, string.Empty));

            // Tipo di ordine 38
            stringBuilder.Append(_padChars(OTDATA_OrderFields._038_Protection, string.Empty));

            // Tipo di ordine 39
            stringBuilder.Append(_padChars(OTDATA_OrderFields._039_LabelType, bom.BomDetail.StandardLabelType ?? string.Empty));

            // Tipo di ordine 40
            stringBuilder.Append(_padChars(OTDATA_OrderFields._040_NLabelPerPallet, bom.BomDetail.StandardLabelQuantity ?? 0));

            // Tipo di ordine 41
            stringBuilder.Append(_padChars(OTDATA_OrderFields._041_QuantityPerPallet, bomRouting.LastOrDefault().QuantityPerPallet ?? 0));

            // Tipo di ordine 42
            stringBuilder.Append(_padChars(OTDATA_OrderFields._042_QuantityPerBundle, bomRouting.LastOrDefault().QuantityPerBundle ?? 0));

            // Tipo di ordine 43
            stringBuilder.Append(_padChars(OTDATA_OrderFields._043_CustomerNumber, productionOrderRowItem.Order.Customer.Code));

            // Tipo di ordine 44
            stringBuilder.Append(_padChars(OTDATA_OrderFields._044_BoxCertificateStamp, string.Empty));

            // Tipo di ordine 45
            stringBuilder.Append(_padChars(OTDATA_OrderFields._045_Unused, string.Empty));

            // Tipo di ordine 46
            stringBuilder.Append(_padChars(OTDATA_OrderFields._046_SpecialMaterialCombination, string.Empty));

            // Tipo di ordine 47
            stringBuilder.Append(_padChars(OTDATA_OrderFields._047_NumberOfPalletsPerUnit, string.Empty));

            // Tipo di ordine 48
            stringBuilder.Append(_padChars(OTDATA_OrderFields._048_NumberOfStacksPerPallet, string.Empty));

            // Tipo di ordine 49
            stringBuilder.Append(_padChars(OTDATA_OrderFields._049_OverallDimensionWidth, string.Empty));

            // Tipo di ordine 50
            stringBuilder.Append(_padChars(OTDATA_OrderFields._050_OverallDimensionLength, string.Empty));

            // Tipo di ordine 51
            stringBuilder.Append(_padChars(OTDATA_OrderFields._051_PalletizingPattern, string.Empty));

            // Tipo di ordine 52
            stringBuilder.Append(_padChars(OTDATA_OrderFields._052_PostCode, productionOrderRowItem.Order.Customer.Cap));

            // Tipo di ordine 53
            stringBuilder.Append(_padChars(OTDATA_OrderFields._053_01_RagioneSocialeCliente, productionOrderRowItem.Order.Customer.Name1));

            // Tipo di ordine 54
            stringBuilder.Append(_padChars(OTDATA_OrderFields._053_02_IndirizzoCliente, productionOrderRowItem.Order.Customer.Address));

            // Tipo di ordine 55
            stringBuilder.Append(_padChars(OTDATA_OrderFields._053_03_CittaCliente, productionOrderRowItem.Order.Customer.City.Name));

            // Tipo di ordine 56
            var orderCustomerReference = productionOrderRowItem.Order.CustomerReference;
            // The order reference is built as "reference / row - dd/MM/yyyy", with each part added
            // only when present. It is cut to the 20 characters of field 053_04.
            if (productionOrderRowItem.Order.CustomerReferenceRow != null) orderCustomerReference += " / " + productionOrderRowItem.Order.CustomerReferenceRow;
            if (productionOrderRowItem.Order.CustomerReferenceDate != null) orderCustomerReference += $" - {productionOrderRowItem.Order.CustomerReferenceDate:dd/MM/yyyy}";
            stringBuilder.Append(_padChars(OTDATA_OrderFields._053_04_RiferimentoOrdineCliente, $"{orderCustomerReference}"));

            // Tipo di ordine 57
            stringBuilder.Append(_padChars(OTDATA_OrderFields._053_05_QualitàOrdinata, bom.BomDetail.ProductionQuality.Description ?? string.Empty));

            // Tipo di ordine 58
            var purchaseOrder = dbContext.PurchaseOrderRows.Where(x =>
                !x.IsDeleted && x.ProductionOrderRowId == productionOrderRowItem.Id &&
                x.Product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.CorrugatedSheet)
                .Select(x => x.PurchaseOrder)
                .FirstOrDefault();

            // Fields 053_06 to 053_09 come from the first undeleted purchase row of this
            // production row whose product is a corrugated sheet. With no such row, all four are
            // blank.
            stringBuilder.Append(_padChars(OTDATA_OrderFields._053_06_NOrdineFornitore, purchaseOrder?.DocumentNumber ?? string.Empty));

            // Tipo di ordine 59
            stringBuilder.Append(_padChars(OTDATA_OrderFields._053_07_GiornoOrdine, purchaseOrder?.DocumentDate.Date.Day.ToString() ?? string.Empty));

            // Tipo di ordine 60
            stringBuilder.Append(_padChars(OTDATA_OrderFields._053_08_MeseOrdine, purchaseOrder?.DocumentDate.Date.Month.ToString() ?? string.Empty));

            // Tipo di ordine 61
            var supplier = purchaseOrder != null ? dbContext.Suppliers.Where(x => x.Id == purchaseOrder.SupplierId).Select(x => x.Name1).FirstOrDefault() : string.Empty;
            // Day and month are not zero-padded: day 5 is sent as "5" followed by a space, because
            // strings are left-aligned.
            stringBuilder.Append(_padChars(OTDATA_OrderFields._053_09_FornitoreZenneria, supplier ?? string.Empty));

            // Tipo di ordine 62
            stringBuilder.Append(_padChars(OTDATA_OrderFields._053_10_PalletDescrizioneEstesa, bomRouting.LastOrDefault().PalletType?.Description1 ?? string.Empty));

            // Tipo di ordine 63
            stringBuilder.Append(_padChars(OTDATA_OrderFields._053_11_1_DescrizioneArticolo, productionOrderRowItem.Product.Description1));

            // Tipo di ordine 64
            stringBuilder.Append(_padChars(OTDATA_OrderFields._054_SalesAgentCode, string.Empty));

            // Tipo di ordine 65
            stringBuilder.Append(_padChars(OTDATA_OrderFields._055_CapacityReservationCode, string.Empty));

            // Tipo di ordine 66
            var colorsMaterialsDescription = bomRouting.Where(x => x.BomRoutingMaterials.Any(y => !y.IsDeleted && y.Product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.Color))
                .Select(x => x.BomRoutingMaterials.Where(y => !y.IsDeleted && y.Product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.Color).Select(y => y.Product.Description1))
                .SelectMany(x => x)
                .Select(x => x.Length > 20 ? x.Substring(0, 20) : x);

            // Each colour description is cut to 20 characters and joined without a separator, so
            // the 120-character field holds up to six colours in full.
            stringBuilder.Append(_padChars(OTDATA_OrderFields._056_InkColourNames, string.Join(string.Empty, colorsMaterialsDescription)));

            // Tipo di ordine 67
            stringBuilder.Append(_padChars(OTDATA_OrderFields._057_InkConsumption, string.Empty));

            // Tipo di ordine 68
            var numberOfInkColours = bomRouting.Where(x => x.BomRoutingMaterials.Any(y => !y.IsDeleted && y.Product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.Color))
                .Select(x => x.BomRoutingMaterials.Where(y => !y.IsDeleted && y.Product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.Color).Select(y => y.Product.Description1)).ToList().Count;

            // This counts routing steps that carry at least one colour, not individual colours.
            // Two colours on one step give 1.
            stringBuilder.Append(_padChars(OTDATA_OrderFields._058_NumberOfInkColors, numberOfInkColours));

            // Tipo di ordine 69
            stringBuilder.Append(_padChars(OTDATA_OrderFields._059_BoxStyle, string.Empty));

            // Tipo di ordine 70
            stringBuilder.Append(_padChars(OTDATA_OrderFields._060_GlueStyle, string.Empty));

            // Tipo di ordine 72
            stringBuilder.Append(_padChars(OTDATA_OrderFields._061_ScoreConversionMachine, string.Empty));

            // Tipo di ordine 72
            stringBuilder.Append(_padChars(OTDATA_OrderFields._062_BoardGradeChangeNotAllowed, string.Empty));

            // Tipo di ordine 73
            stringBuilder.Append(_padChars(OTDATA_OrderFields._063_Scores_part2, string.Empty));

            // Tipo di ordine 74
            stringBuilder.Append(_padChars(OTDATA_OrderFields._064_SpecialScore_part2, string.Empty));

            // Tipo di ordine 75
            stringBuilder.Append(_padChars(OTDATA_OrderFields._065_TypePalletsOnTop, string.Empty));

            // Tipo di ordine 76
            stringBuilder.Append(_padChars(OTDATA_OrderFields._066_SizePalletOnTop, string.Empty));

            // Tipo di ordine 77
            stringBuilder.Append(_padChars(OTDATA_OrderFields._067_NumberPalletOnTop, string.Empty));

            // Tipo di ordine 78
            stringBuilder.Append(_padChars(OTDATA_OrderFields._068_NumberOfIdenticalPieces, string.Empty));

            // Tipo di ordine 79
            stringBuilder.Append(_padChars(OTDATA_OrderFields._069_PrintingDieAvailability, string.Empty));

            // Tipo di ordine 80
            stringBuilder.Append(_padChars(OTDATA_OrderFields._070_DateofPrintingDie, string.Empty));

            // Tipo di ordine 81
            stringBuilder.Append(_padChars(OTDATA_OrderFields._071_CuttingDieAvailability, string.Empty));

            // Tipo di ordine 82
            stringBuilder.Append(_padChars(OTDATA_OrderFields._072_DateOfCuttingDieAvailability, string.Empty));

            // Tipo di ordine 83 
            stringBuilder.Append(_padChars(OTDATA_OrderFields._073_BlockedForPlanningReasons, string.Empty));

            // Tipo di ordine 84
            stringBuilder.Append(_padChars(OTDATA_OrderFields._074_BlockedForSalesReason, string.Empty));

            // Tipo di ordine 85
            stringBuilder.Append(_padChars(OTDATA_OrderFields._075_Priority, string.Empty));

            // Tipo di ordine 86
            stringBuilder.Append(_padChars(OTDATA_OrderFields._076_AdditionalConversionInformation, string.Empty));

            // Tipo di ordine 87
            stringBuilder.Append(_padChars(OTDATA_OrderFields._077_DeliveryTime, string.Empty));

            // Tipo di ordine 89
            stringBuilder.Append(_padChars(OTDATA_OrderFields._078_FirstRun, bom.BomDetail.IsFirstProduction));

            // Tipo di ordine 90
            stringBuilder.Append(_padChars(OTDATA_OrderFields._079_ReRun, string.Empty));

            // Tipo di ordine 91
            stringBuilder.Append(_padChars(OTDATA_OrderFields._080_OneCorrugator, string.Empty));

            // Tipo di ordine 92
            stringBuilder.Append(_padChars(OTDATA_OrderFields._081_NumberOfDifferentLabelPerPallet, string.Empty));

            // Tipo di ordine 93
            stringBuilder.Append(_padChars(OTDATA_OrderFields._082_Reserved, string.Empty));

            // Tipo di ordine 94
            var notesInTransfers = string.Empty;
            // General notes are joined with no separator and are not trimmed. Anything past 150
            // characters is dropped.
            var notes = dbContext.Notes.Where(x => !x.IsDeleted && x.TableRecordId == bom.Id && x.NoteUsage.EntityName == "Bom" && x.NoteUsage.Name == "Scheda: Note generali").Select(x => x.Text).ToList();
            foreach (var note in notes)
            {
                notesInTransfers += $"{note.Replace("\n", " ").Replace("\r", string.Empty)}";
            }
            stringBuilder.Append(_padChars(OTDATA_OrderFields._083_01_NotaCommessa, notesInTransfers));

            // Tipo di ordine 95
            var notesInTransfers_2 = string.Empty;
            // Packing notes are trimmed and have line breaks flattened to spaces, so the record
            // stays on one line. The same text also fills field 083_15 below.
            var notes_2 = dbContext.Notes.Where(x => !x.IsDeleted && x.TableRecordId == bom.Id && x.NoteUsage.EntityName == "Bom" && x.NoteUsage.Name == "Scheda: Note confezionamento").Select(x => x.Text).ToList();
            foreach (var note in notes_2)
            {
                // "\n" is replaced before "\r" is removed, so "a\r\nb" becomes "a b".
                var n = note.Trim().Replace("\n", " ").Replace("\r", string.Empty);
                notesInTransfers_2 += $"{n}";
            }
            stringBuilder.Append(_padChars(OTDATA_OrderFields._083_04_NotaConf, notesInTransfers_2));

            // Tipo di ordine 96
            stringBuilder.Append((bomRouting.LastOrDefault().BundlesPerLayer ?? 0).ToString().PadRight(_orderFieldsLenght[(int)OTDATA_OrderFields._083_07_Pacchi], ' '));

            // Tipo di ordine 97
            stringBuilder.Append((bomRouting.LastOrDefault().LayersPerPallet ?? 0).ToString().PadRight(_orderFieldsLenght[(int)OTDATA_OrderFields._083_08_Strati], ' '));

            // Tipo di ordine 98
            stringBuilder.Append(_padChars(OTDATA_OrderFields._083_09_Commessa, string.Empty));

            // Tipo di ordine 99
            stringBuilder.Append(_padChars(OTDATA_OrderFields._083_10_CategoriaMerceologica, string.Empty));

            // Tipo di ordine 100
            var customerArticleCode = dbContext.Attachments.Where(x => !x.IsDeleted && x.AttachmentType.Name == "Schede cliente" && x.TableRecordId == bom.Id).Select(x => x.Name).FirstOrDefault();

            // The name of the first "Schede cliente" attachment takes precedence. Otherwise
            // Description1 is used, which must not be null because its Length is read.
            if (!string.IsNullOrWhiteSpace(customerArticleCode))
            {
                if (customerArticleCode.Length > 20)
                {
                    customerArticleCode = customerArticleCode.Substring(0, 20);
                }

                stringBuilder.Append(_padChars(OTDATA_OrderFields._083_11_CodiceArticoloCliente, customerArticleCode));
            }
            else if (productionOrderRowItem.Product.Description1.Length > 20)
            {
                stringBuilder.Append(_padChars(OTDATA_OrderFields._083_11_CodiceArticoloCliente, productionOrderRowItem.Product.Description1.Substring(0, 20)));
            }
            else
            {
                stringBuilder.Append(_padChars(OTDATA_OrderFields._083_11_CodiceArticoloCliente, productionOrderRowItem.Product.Description1));
            }

            // Tipo di ordine 101
            stringBuilder.Append(_padChars(OTDATA_OrderFields._083_12_Poster1, string.Empty));

            // Tipo di ordine 102
            stringBuilder.Append(_padChars(OTDATA_OrderFields._083_13_Bribenor, string.Empty));

            // Tipo di ordine 103
            stringBuilder.Append(_padChars(OTDATA_OrderFields._083_14_Poster2, string.Empty));

            // Tipo di ordine 104
            stringBuilder.Append(_padChars(OTDATA_OrderFields._083_15_NotaConf4, notesInTransfers_2));

            // Tipo di ordine 105
            stringBuilder.Append(_padChars(OTDATA_OrderFields._099_TUTTOILRESTO, string.Empty));

            #region comments

            // All undeleted BOM notes except purchase notes go into comment lines, joined by
            // single spaces. This includes the general and packing notes already sent in fields
            // 083_01 and 083_04.
            var commentNotes = string.Join(" ", dbContext.Notes.Where(x => !x.IsDeleted && x.TableRecordId == bom.Id && x.NoteUsage.EntityName == "Bom" && x.NoteUsage.Name != "Scheda: Note di acquisto").Select(x => x.Text).ToList());

            if (!string.IsNullOrWhiteSpace(commentNotes))
            {
                // Line breaks are flattened so that the only line breaks in the output are the
                // ones placed by _comment.
                commentNotes = commentNotes.Trim().Replace("\n", " ").Replace("\r", string.Empty);
                _comment(productionOrderRowItem, stringBuilder, commentNotes);
            }

            // Ends the record, or its last comment line. The next record appended to the file
            // starts on a fresh line.
            stringBuilder.AppendLine();

            #endregion comments

            return _generateFile(stringBuilder);
        }

        /// <summary>
        /// A delete record carries only the action digit and the order number, followed by blanks.
        /// The number of blanks is the record width, without the final 923 entry and with all six
        /// machine blocks, minus those two widths, so the padding matches an insert record.
        /// </summary>
        private static string _delete(ProductionOrderRow productionOrderRowItem, OTDATA_Actions action, ErpDatabaseContainer dbContext)
        {
            // This guard makes the method write nothing for any action other than Delete.
            if (action != OTDATA_Actions.Delete) return string.Empty;

            StringBuilder stringBuilder = new StringBuilder();

            // Tipo di ordine 01
            stringBuilder.Append(((int)action).ToString());

            // Tipo di ordine 02
            stringBuilder.Append(_padChars(OTDATA_OrderFields._002_OrderNumber, productionOrderRowItem.Order.DocumentNumber));

            // Tipo di ordine 03
            stringBuilder.Append(string.Empty.PadLeft(_orderFieldsLenght.Take((int)OTDATA_OrderFields._099_TUTTOILRESTO + 1).Sum()
                + 5 * (_orderFieldsLenght[(int)OTDATA_OrderFields._022a_Machine] + _orderFieldsLenght[(int)OTDATA_OrderFields._022b_NooutsOnMachine] + _orderFieldsLenght[(int)OTDATA_OrderFields._022c_RunTimeMachine])
                - _orderFieldsLenght[(int)OTDATA_OrderFields._001_Transaction] - _orderFieldsLenght[(int)OTDATA_OrderFields._002_OrderNumber], ' '));
            // Ends the delete record, so the next record appended to the file starts on a fresh
            // line.
            stringBuilder.AppendLine();
            return _generateFile(stringBuilder);
        }

        /// <summary>
        /// Writes the comment as 100-character chunks, each on its own comment line. It starts with
        /// a line break so the first chunk does not join the order record.
        /// </summary>
        private static void _comment(ProductionOrderRow productionOrderRowItem, StringBuilder stringBuilder, string comments)
        {
            stringBuilder.AppendLine();

            // The short path writes one line. Its output is the same as the loop run once.
            if (comments.Length <= 100)
            {
                _addCommentHeader(stringBuilder, productionOrderRowItem);
                stringBuilder.Append(_padChars(OTDATA_OrderCommentFields._06_CommentText, comments));
            }
            else
            {
                // Example: 250 characters give Ceiling(2.5) = 3 lines, of 100, 100 and 50
                // characters. The last line is padded to 100 by _padChars.
                var linesNumber = (int)Math.Ceiling(comments.Length / 100.0);

                for (int lineCounter = 0; lineCounter < linesNumber; lineCounter++)
                {
                    _addCommentHeader(stringBuilder, productionOrderRowItem);

                    // The chunk length is 100, except for the remainder on the last line, so
                    // Substring never runs past the end.
                    var commentLenght = ((comments.Length - (100 * lineCounter)) > 100) ? 100 : comments.Length - (100 * lineCounter);

                    stringBuilder.Append(_padChars(OTDATA_OrderCommentFields._06_CommentText, comments.Substring(lineCounter * 100, commentLenght)));

                    // No line break after the last chunk; _insertOrUpdate adds it.
                    if (lineCounter != linesNumber - 1)
                    {
                        stringBuilder.AppendLine();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the 95-character comment header. "C" is appended literally, without padding,
        /// because its field is one character wide.
        /// </summary>
        private static void _addCommentHeader(StringBuilder stringBuilder, ProductionOrderRow productionOrderRowItem)
        {
            // Tipo di comment 02
            stringBuilder.Append("C");

            // Tipo di comment 03
            stringBuilder.Append(_padChars(OTDATA_OrderCommentFields._03_OrderNumber, productionOrderRowItem.Order.DocumentNumber));

            // Tipo di comment 04
            stringBuilder.Append(_padChars(OTDATA_OrderCommentFields._04_PartNumber, (productionOrderRowItem.RowNumber + 1).ToString("00")));

            // Tipo di comment 05
            stringBuilder.Append(_padChars(OTDATA_OrderCommentFields._05_Destinations, "CNVS"));
        }

        /// <summary>
        /// Every call writes to the same file, OutPath\Otdata. Records accumulate until the file is
        /// removed elsewhere, and nothing here separates them apart from the line breaks in the
        /// text.
        /// </summary>
        private static string _generateFile(StringBuilder stringBuilder)
        {
            string fileName = "Otdata";

            fileName = fileName.MakeValidFileName();

            var filePath = Path.Combine(PcToppManager.OutPath, fileName);

            // An existing file is appended to. Otherwise a new file is created.
            if (File.Exists(filePath))
            {
                using (StreamWriter w = File.AppendText(filePath))
                {
                    w.Write(stringBuilder.ToString());
                }
            }
            else
            {
                using (StreamWriter w = new StreamWriter(filePath))
                {
                    w.Write(stringBuilder.ToString());
                }
            }

            return filePath;
        }

        /// <summary>
        /// Looks up the width from the order field list, by enum value.
        /// </summary>
        private static string _padChars(OTDATA_OrderFields field, object value)
        {
            return _padChars(_orderFieldsLenght[(int)field], value);
        }

        /// <summary>
        /// Looks up the width from the comment field list, by enum value.
        /// </summary>
        private static string _padChars(OTDATA_OrderCommentFields field, object value)
        {
            return _padChars(_orderCommentFieldsLength[(int)field], value);
        }

        /// <summary>
        /// Formats one field to exactly length characters, or fewer for types not handled below.
        /// Ints, decimals and DateTimes are right-aligned; strings are left-aligned. Longer values
        /// are cut from the right, so 12345 in a 4-wide field becomes "1234". A bool becomes "1" or
        /// "0" without padding. Any other type gives an empty string.
        /// </summary>
        private static string _padChars(int length, object value)
        {
            // A null value always throws, which is why every nullable source above is coalesced to
            // string.Empty or 0 before the call.
            if (value == null) throw new Exception("ERRORE, VALORE NULL");

            var valueInStringFormat = string.Empty;

            // The checks are independent ifs, but a value matches only one type, so only one
            // branch sets the string.
            if (value != null && value is bool)
                valueInStringFormat = bool.Parse(value.ToString()) ? "1" : "0";

            if (value != null && value is int)
                valueInStringFormat = int.Parse(value.ToString()).ToString().PadLeft(length, ' ');

            if (value != null && value is decimal)
                valueInStringFormat = decimal.Parse(value.ToString()).ToString().PadLeft(length, ' ');

            if (value != null && value is DateTime)
                valueInStringFormat = DateTime.Parse(value.ToString()).ToString().PadLeft(length, ' ');

            if (value != null && value is string)
                valueInStringFormat = value.ToString().PadRight(length, ' ');

            // Truncation runs after padding, so the result is never longer than length.
            if (valueInStringFormat.Length > length)
            {
                valueInStringFormat = valueInStringFormat.Substring(0, length);
            }

            return valueInStringFormat;
        }
        #endregion private
    }
}
