/*
 * Reads a fixed-width order status file and turns each line into order status transfer records,
 * matched against production order rows in the ERP database. ParseAndImportFile finds the order
 * row named by a line and expands to every row that shares its job number. For each of those rows
 * it asks _getScale for a quantity factor from the row's machine routings, then calls
 * _getTransferOut twice: once for a status record and once for a production record with times,
 * quantities and an event ID. All field positions come from the shared _orderStatusFieldLengths
 * table, which _getRawValue and _getErrorMessage index by enum value. Most field parse failures
 * are recorded as errors on the record instead of stopping the import.
 */
using CyroNor.VelbeNor.Out.Classes;
using ERP.Database;
using ERP.Domain;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.PcTopp.Transfers.OrderStatus
{
    public class OrderStatusGen
    {
        /// <summary>
        /// The first character of a line, parsed as a digit, is cast to this enum. _getTransferOut
        /// turns values 0 to 2 into a Status and drops values 3 to 5.
        /// </summary>
        public enum OrderStatusAction
        {
            InitialProduction = 0,
            Correction = 1,
            Deletetion = 2,
            ShiftChange = 3,
            StartSetup = 4,
            StartRun = 5
        }

        /// <summary>
        /// Member order is the field order within a line. Each member's integer value indexes
        /// _orderStatusFieldLengths, so inserting or reordering members shifts every field offset.
        /// </summary>
        public enum OrderStatusGenFields
        {
            _01_RecordType,
            _02_OrderNumber,
            _03_PartNumber,
            _04_JobNumber,
            _05_MachineCode,
            _06_ConversionStepNumber,
            _07_MachineNextStep,
            _08_CorrProgramNumber,
            _09_NumberOuts,
            _10_NumberOutThisMachine,
            _11_StartingDateSetup,
            _12_StartingTimeSetup,
            _13_StartingDateRun,
            _14_StartingTimeRun,
            _15_EndingDate,
            _16_EndingTime,
            _17_QuantityScheduled,
            _18_QuantityGood,
            _19_WasteQuantity,
            _20_NumberOfPallets,
            _21_QuantityPerPallet,
            _22_QuantityOnLastPallet,
            _23_WasteDetail,
            _24_PalletType,
            _25_PalletSize,
            _26_HasPartsToFinish,
            _27_SetUpHours,
            _28_RunHours,
            _29_QuantityFromStockBeforeMachine,
            _30_QuantityToStockBeforeMachine,
            _31_QuantityFromStockAfterMachine,
            _32_QuantityToStockAfterMachine,
            _33_GoodQuantity,
            _34_WasteQuantity,
            _35_SetUpHours1,
            _36_RunHours1,
            _37_EventID,
            _38_SetUpHours2,
            _39_SunHours2
        }

        /// <summary>
        /// Widths of the 39 fields, in enum order. They sum to 311, the only line length
        /// _getTransferOut accepts. A field starts at the sum of the widths before it; for example,
        /// _05_MachineCode starts at 1+10+4+1 = 16.
        /// </summary>
        static List<int> _orderStatusFieldLengths = new List<int>()
        {
            1, 10, 4, 1, 6, 1, 6, 7, 2, 2, 8, 4, 8, 4, 8, 4, 6, 6, 6, 3, 5, 5, 120, 6, 9, 1, 4, 4, 6, 6, 6, 6, 6, 6, 4, 4, 8, 4, 4
        };

        /// <summary>
        /// Returns null when the file does not exist. Otherwise it returns a transfer whose
        /// OrderStatus array holds up to two records per related production row for each usable
        /// line. Lines whose order row is not found are skipped without adding a record.
        /// </summary>
        public static async Task<DRDataTransferOut> ParseAndImportFile(string filePath)
        {
            FileInfo _file = new FileInfo(filePath);
            if (!_file.Exists) return null;

            DRDataTransferOut res = new DRDataTransferOut();
            List<DRDataTransferOutOrderStatus> orderStatuses = new List<DRDataTransferOutOrderStatus>();
            string[] lines = File.ReadAllLines(filePath);

            // One database context serves every line and is disposed after the loop, so all
            // queries must complete inside this block.
            using (var db = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                for (int i = 0; i < lines.Length; ++i)
                {
                    if (string.IsNullOrEmpty(lines[i]))
                        continue;

                    int partNumber;
                    // The part number field is read as numeric, so a blank field reads as 0. Part
                    // numbers in the file are one-based while RowNumber is zero-based: part 0003
                    // matches the row with RowNumber 2.
                    if (!int.TryParse(_getRawValue((int)OrderStatusGenFields._03_PartNumber, lines[i], true), out partNumber))
                    {
                        var ret = new DRDataTransferOutOrderStatus();
                        ret.AddError(_getErrorMessage(OrderStatusGenFields._04_JobNumber));
                        continue;
                    }
                    string orderNumber = _getRawValue((int)OrderStatusGenFields._02_OrderNumber, lines[i]).Trim();
                    var productionOrderRow = db.ProductionOrderRows.Where(x => !x.IsDeleted
                        && x.Order.DocumentNumber == orderNumber
                        && (x.RowNumber == partNumber - 1)).FirstOrDefault();
                    
                    if (productionOrderRow == null)
                        continue;

                    // Expands from the matched row to every row of the same order with the same
                    // job number, including the matched row itself. One line can therefore yield
                    // records for several parts.
                    var productionOrderRowsJob = db.ProductionOrderRows.Where(x => !x.IsDeleted
                        && x.Order.DocumentNumber == orderNumber
                        && x.JobNumber == productionOrderRow.JobNumber).ToList();

                    if (productionOrderRowsJob == null)
                        continue;

                    // Read as numeric so the code is trimmed before comparison with Machine.Code;
                    // a blank code becomes "0".
                    string sequenceCode = _getRawValue((int)OrderStatusGenFields._05_MachineCode, lines[i], true);
                    foreach (var productionOrderRowJob in productionOrderRowsJob)
                    {
                        int sequence;
                        // Machine is eager-loaded because _getScale reads Machine.Code on each
                        // routing.
                        var routings = db.ProductionOrderRowRoutings.Include("Machine")
                            .Where(x => !x.IsDeleted && x.ProductionOrderRowId == productionOrderRowJob.Id).ToList();
                        var bomOutput = _getScale(routings, sequenceCode, out sequence);
                        // The routing factor applies only when the job spans several rows. A
                        // single-row job keeps its quantities unscaled with a factor of 1.
                        var scale = productionOrderRowsJob.Count > 1 ? bomOutput : 1M;

                        var os = _getTransferOut(lines[i], false, scale);
                        if (os != null)
                        {
                            // PartNumber is replaced with this row's one-based number, so each
                            // sibling row in the job gets its own part number instead of the one
                            // from the file.
                            os.PartNumber = (productionOrderRowJob.RowNumber + 1).ToString();
                            os.Sequence = (ushort)sequence;
                            orderStatuses.Add(os);

                            // The production record is built only when the status record exists.
                            // Actions 3 to 5 produce null here, so those lines add nothing.
                            var osP = _getTransferOut(lines[i], true, scale);
                            if (osP != null)
                            {
                                osP.PartNumber = (productionOrderRowJob.RowNumber + 1).ToString();
                                osP.Sequence = (ushort)sequence;
                                orderStatuses.Add(osP);
                            }
                        }
                    }
                }
            }

            res.OrderStatus = orderStatuses.ToArray();

            return res;
        }

        /// <summary>
        /// Multiplies NumberOut/NumberIn over the routings, from the highest Sequence down to and
        /// including the routing on machineCode, and returns that routing's Sequence. Example: step
        /// 3 (in 1, out 2) and step 2 (in 1, out 4), with the machine on step 2, give 1/1*2 = 2,
        /// then 2/1*4 = 8, with sequence 2. If no routing uses the machine, it returns 1 with
        /// sequence -1.
        /// </summary>
        private static decimal _getScale(List<ProductionOrderRowRouting> bomComponents, string machineCode, out int sequence)
        {
            var bomScale = 1M;
            var machineProductCode = bomComponents.Where(x => x.Machine.Code == machineCode).FirstOrDefault();

            if (machineProductCode == null)
            {
                sequence = -1;
                return bomScale;
            }

            foreach (var bomComponent in bomComponents.OrderByDescending(x => x.Sequence))
            {
                int outputQty = bomComponent.NumberOut;
                int inputQty = bomComponent.NumberIn;

                bomScale /= inputQty;
                bomScale *= outputQty;

                // Reference comparison works here because machineProductCode was taken from this
                // same list.
                if (bomComponent == machineProductCode)
                {
                    sequence = bomComponent.Sequence;
                    return bomScale;
                }
            }

            sequence = machineProductCode.Sequence;
            return bomScale;
        }

        /// <summary>
        /// Parses one line into a status record; when isProduction is true it also fills
        /// ProductionData. Returns null for actions 3 to 5. Otherwise it returns a record that may
        /// hold errors, returning early with only that error when the length or action is bad.
        /// </summary>
        private static DRDataTransferOutOrderStatus _getTransferOut(string line, bool isProduction = false, decimal bomOutput = 1)
        {
            var res = new DRDataTransferOutOrderStatus();

            // The fixed layout needs exactly 311 characters; any other length stops parsing here.
            if (line.Length != _orderStatusFieldLengths.Sum())
            {
                res.AddError(_getErrorMessage(OrderStatusGenFields._01_RecordType, $"LINE LENGTH DIFFERENT FROM EXPECTED({_orderStatusFieldLengths.Sum()})"));
                return res;
            }

            OrderStatusAction action;
            int iAction;
            if (int.TryParse(line.Substring(0, 1), out iAction))
            {
                action = (OrderStatusAction)iAction;
            }
            else
            {
                res.AddError(_getErrorMessage(OrderStatusGenFields._01_RecordType));
                return res;
            }

            // Action 0 gives Status 1 for the status record and 2 for the production record. A
            // correction gives 2 and a deletion gives 0. A digit from 6 to 9 matches no case, so
            // Status keeps its default value and parsing continues.
            switch (action)
            {
                case OrderStatusAction.InitialProduction:
                    res.Status = isProduction ? (ushort)2 : (ushort)1;
                    break;
                case OrderStatusAction.Correction:
                    res.Status = 2;
                    break;
                case OrderStatusAction.Deletetion:
                    res.Status = 0;
                    break;
                case OrderStatusAction.ShiftChange:
                    return null;
                case OrderStatusAction.StartSetup:
                    return null;
                case OrderStatusAction.StartRun:
                    return null;
            }

            // The current time is a fallback. It is replaced by the setup start when both the
            // setup date and time are valid.
            res.TimeStamp = DateTime.Now;
            res.OrderNumber = _getRawValue((int)OrderStatusGenFields._02_OrderNumber, line).Trim();
            res.PartNumber = _getRawValue((int)OrderStatusGenFields._03_PartNumber, line).Trim();
            res.MachineCode = _getRawValue((int)OrderStatusGenFields._05_MachineCode, line).Trim();
            res.NextProductionMachineCode = _getRawValue((int)OrderStatusGenFields._07_MachineNextStep, line).Trim();
            if (res.NextProductionMachineCode == "SP") // it's the last machine of the production
                res.IsLastMachine = true;

            // TimeSpan.MinValue marks a missing or invalid time; the production block checks it
            // before using the setup start.
            TimeSpan startTimeSetup = TimeSpan.MinValue;
            var dateSetup = _getDateTime(_getRawValue((int)OrderStatusGenFields._11_StartingDateSetup, line));
            // _getDateTime signals a blank or out-of-range date with DateTime.MinValue, so
            // comparing the dates detects that case.
            if (dateSetup.Date == DateTime.MinValue.Date)
            {
                res.AddError(_getErrorMessage(OrderStatusGenFields._11_StartingDateSetup));
            }
            else
            {
                startTimeSetup = _getTimeSpan(_getRawValue((int)OrderStatusGenFields._12_StartingTimeSetup, line));
                if (startTimeSetup == TimeSpan.MinValue)
                {
                    res.AddError(_getErrorMessage(OrderStatusGenFields._12_StartingTimeSetup));
                }
                else
                {
                    res.StartTime = dateSetup.Add(startTimeSetup);
                    res.TimeStamp = res.StartTime;
                }
            }

            TimeSpan endTimeSetup = TimeSpan.MinValue;
            var dateEnd = _getDateTime(_getRawValue((int)OrderStatusGenFields._15_EndingDate, line));
            if (dateEnd.Date == DateTime.MinValue.Date)
            {
                res.AddError(_getErrorMessage(OrderStatusGenFields._15_EndingDate));
            }
            else
            {
                endTimeSetup = _getTimeSpan(_getRawValue((int)OrderStatusGenFields._16_EndingTime, line));
                if (endTimeSetup == TimeSpan.MinValue)
                {
                    res.AddError(_getErrorMessage(OrderStatusGenFields._16_EndingTime));
                }
                else
                {
                    res.EndTime = dateEnd.Add(endTimeSetup);
                }
            }

            // numOut stays 1 when the field is blank (read as 0) or unparsable, so the divisions
            // below never divide by zero; an error is still recorded. Example: a scheduled
            // quantity of 001200 with scale 8 and numOut 2 gives 1200*8/2 = 4800.
            decimal numOut = 1;
            int iNumOut;
            if (int.TryParse(_getRawValue((int)OrderStatusGenFields._10_NumberOutThisMachine, line, true), out iNumOut) && iNumOut != 0)
            {
                numOut = iNumOut;
            }

            else
            {
                res.AddError(_getErrorMessage(OrderStatusGenFields._10_NumberOutThisMachine));
            }

            ulong qtSched;
            if (ulong.TryParse(_getRawValue((int)OrderStatusGenFields._17_QuantityScheduled, line), out qtSched))
            {
                // The quantity is scaled by bomOutput and divided by numOut in decimal, and the
                // result is truncated to a whole number.
                res.QuantityScheduled = (ulong)(qtSched * bomOutput / numOut);
            }
            else
            {
                res.AddError(_getErrorMessage(OrderStatusGenFields._17_QuantityScheduled));
            }

            ulong qtProd;
            if (ulong.TryParse(_getRawValue((int)OrderStatusGenFields._18_QuantityGood, line, true), out qtProd))
            {
                res.QuantityProduced = (ulong)(qtProd * bomOutput / numOut);
            }
            else
            {
                res.AddError(_getErrorMessage(OrderStatusGenFields._18_QuantityGood));
            }

            // Any non-blank character in this one-character field sets the value to 1; a blank
            // sets it to 0.
            res.NumPartsScheduled = (string.IsNullOrWhiteSpace(_getRawValue((int)OrderStatusGenFields._26_HasPartsToFinish, line)) ) ? (ushort)0 : (ushort)1;

            if (isProduction)
            {
                var prData = new DRDataTransferOutOrderStatusProductionData();
                // iNumOut is the raw parsed value, so it is 0 here when the field was blank, even
                // though numOut used 1.
                prData.NumberOut = iNumOut;

                if (startTimeSetup != TimeSpan.MinValue)
                {
                    prData.StartSetupTime = dateSetup.Add(startTimeSetup);
                }
                var dateRun = _getDateTime(_getRawValue((int)OrderStatusGenFields._13_StartingDateRun, line));
                if (dateRun.Date == DateTime.MinValue.Date)
                {
                    res.AddError(_getErrorMessage(OrderStatusGenFields._13_StartingDateRun));
                }
                else
                {
                    TimeSpan startTimeRun = _getTimeSpan(_getRawValue((int)OrderStatusGenFields._14_StartingTimeRun, line));
                    if (startTimeRun == TimeSpan.MinValue)
                    {
                        res.AddError(_getErrorMessage(OrderStatusGenFields._14_StartingTimeRun));
                    }
                    else
                    {
                        prData.StartRunTime = dateRun.Add(startTimeRun);
                    }
                }

                uint setupTime;
                // The minutes from setup start to run start pass through a string, so only whole,
                // non-negative minute counts parse. Setup at 08:00 and run at 08:45 give 45, while
                // a run that starts before setup gives negative text and adds an error.
                if (uint.TryParse((prData.StartRunTime - prData.StartSetupTime).TotalMinutes.ToString(), out setupTime))
                {
                    prData.SetupTime = setupTime;
                    prData.NetSetupTime = prData.SetupTime;
                }
                else
                {
                    res.AddError(_getErrorMessage(OrderStatusGenFields._11_StartingDateSetup, "Cannot convert SetupTime Calculation"));
                }

                if (endTimeSetup != TimeSpan.MinValue)
                {
                    prData.EndTime = dateEnd.Add(endTimeSetup);
                }
                
                uint runTime;
                // The same whole-minute rule applies from run start to end: run at 08:45 and end
                // at 10:15 give 90.
                if (uint.TryParse((prData.EndTime - prData.StartRunTime).TotalMinutes.ToString(), out runTime))
                {
                    prData.RunTime = runTime;
                }
                else
                {
                    res.AddError(_getErrorMessage(OrderStatusGenFields._14_StartingTimeRun, "Cannot convert RunTime Calculation"));
                }

                ulong goodQty;
                // The good quantity is read again from the same field as QuantityProduced and
                // scaled the same way, so the two values match.
                if (ulong.TryParse(_getRawValue((int)OrderStatusGenFields._18_QuantityGood, line, true), out goodQty))
                {
                    prData.GoodQuantity = (ulong)(goodQty * bomOutput / numOut);
                }
                else
                {
                    res.AddError(_getErrorMessage(OrderStatusGenFields._18_QuantityGood));
                }

                ulong runQty;
                if (ulong.TryParse(_getRawValue((int)OrderStatusGenFields._19_WasteQuantity, line, true), out runQty))
                {
                    // Waste uses the same formula as the quantities above: multiplied by the
                    // scale, then divided by numOut, in decimal.
                    prData.RunWasteQuantity = (long)(runQty * bomOutput / numOut);
                }
                else
                {
                    res.AddError(_getErrorMessage(OrderStatusGenFields._19_WasteQuantity));
                }

                ulong machineStatusCount;
                // EventID is eight hexadecimal characters; for example, 000001FF gives 511, and a
                // blank field reads as 0. Values above 7FFFFFFF become negative ints whose text
                // fails the ulong parse and adds an error. A non-hex character makes
                // Convert.ToInt32 throw FormatException.
                if (ulong.TryParse(Convert.ToInt32(_getRawValue((int)OrderStatusGenFields._37_EventID, line, true), 16).ToString(), out machineStatusCount))
                {
                    prData.EventID = machineStatusCount;
                }
                else
                {
                    res.AddError(_getErrorMessage(OrderStatusGenFields._37_EventID));
                }

                res.ProductionData = prData;
            }

            return res;
        }

        /// <summary>
        /// Cuts a field out of the line, starting at the sum of the preceding widths. Numeric
        /// fields come back trimmed, with a blank field returned as "0". Other fields come back
        /// untrimmed at full width, so callers trim them. A line shorter than the field's end makes
        /// Substring throw ArgumentOutOfRangeException.
        /// </summary>
        private static string _getRawValue(int fieldIndex, string line, bool isNumeric = false)
        {
            if (isNumeric)
            {
                var value = line.Substring(_orderStatusFieldLengths.Take(fieldIndex).Sum(), _orderStatusFieldLengths[fieldIndex]);
                if (!string.IsNullOrWhiteSpace(value.Trim()))
                    return value.Trim();
                else
                    return "0";
            }
            else
            {
                return line.Substring(_orderStatusFieldLengths.Take(fieldIndex).Sum(), _orderStatusFieldLengths[fieldIndex]);
            }                
        }

        /// <summary>
        /// Reads the day from the first two characters, the month from the next two and the year
        /// from the last four. Blank, zero or out-of-range parts return DateTime.MinValue.
        /// Non-digit characters make int.Parse throw, and a day past the month's end, such as 31 in
        /// a 30-day month, makes the DateTime constructor throw.
        /// </summary>
        private static DateTime _getDateTime(string rawValue)
        {
            if (!string.IsNullOrWhiteSpace(rawValue))
            {
                int day = int.Parse(rawValue.Substring(0, 2));
                int month = int.Parse(rawValue.Substring(2, 2));
                int year = int.Parse(rawValue.Substring(4, 4));

                if (day > 0 && day < 32 && month > 0 && month < 13 && year > 0)
                {
                    return new DateTime(year, month, day);
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Reads HHMM with spaces taken as zeros, so " 730" becomes 07:30. A blank field returns
        /// TimeSpan.MinValue, which callers treat as missing.
        /// </summary>
        private static TimeSpan _getTimeSpan(string rawValue)
        {
            if (!string.IsNullOrWhiteSpace(rawValue))
            {
                return new TimeSpan(int.Parse(rawValue.Substring(0, 2).Replace(' ', '0')), int.Parse(rawValue.Substring(2, 2).Replace(' ', '0')), 0);
            }

            return TimeSpan.MinValue;
        }

        /// <summary>
        /// An override message replaces the default text entirely. Otherwise the message names the
        /// field with its start and width; for example, _03_PartNumber gives "Cannot convert
        /// _03_PartNumber(11:4)".
        /// </summary>
        private static string _getErrorMessage(OrderStatusGenFields field, string overrideMessage = "")
        {
            if (!string.IsNullOrWhiteSpace(overrideMessage))
                return overrideMessage;

            var indexes = new Tuple<int, int>(_orderStatusFieldLengths.Take((int)field).Sum(), _orderStatusFieldLengths[(int)field]);
            return $"Cannot convert {field}({indexes.Item1}:{indexes.Item2})";
        }
    }
}
