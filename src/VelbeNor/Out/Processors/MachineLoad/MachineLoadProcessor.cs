/*
 * Copies machine free dates from a load export onto stored machine records. CanProcess gates a
 * batch: with the interface off, it records an error on each load and returns false. Process
 * matches each entry to a non-deleted machine by code, picks the dates for the two free-date
 * fields, and saves everything in one call, reporting failure by adding an error and returning
 * false.
 */
using ERP.Database;
using System.Data.Entity;
using ERP.Domain.Components;
using ERP.Domain.Utilities;
using System;
using System.Threading.Tasks;
using System.Linq;
using CyroNor.VelbeNor.Out.Classes;

namespace CyroNor.VelbeNor.Out.Processors.MachineLoad
{
    public static class MachineLoadProcessor
    {
        public static bool CanProcess(DRDataTransferOutMachineLoad[] machineLoadList)
        {
            if (DRUtils.IsMachineLoadEnabled)
            {
                return true;
            }

            // An empty array adds no errors but still returns false.
            machineLoadList.ToList().ForEach(x => x.AddError("Interface is not enabled"));

            return false;
        }

        public static async Task<bool> Process(ErpDatabaseContainer dbContext, DRDataTransferOutMachineLoad machineLoad)
        {
            try
            {
                foreach (var drMachine in machineLoad.Machines)
                {
                    // An entry whose code matches no active machine is skipped without an error.
                    var machine = await dbContext.Machines
                        .Where(x => x.Code == drMachine.MachineCode &&
                                    x.IsDeleted == false)
                        .FirstOrDefaultAsync();

                    if (machine != null)
                    {
                        // DateTime.MinValue marks an unset date and becomes null.
                        var firstFreeDate = drMachine.FirstFreeDate != DateTime.MinValue ? (DateTime?)drMachine.FirstFreeDate : null;
                        var firstFreeDayDate = drMachine.FirstFreeDayDate != DateTime.MinValue ? (DateTime?)drMachine.FirstFreeDayDate : null;
                        var firstFree2DaysDate = drMachine.FirstFree2DaysDate != DateTime.MinValue ? (DateTime?)drMachine.FirstFree2DaysDate : null;

                        bool shouldConsiderFirstFreeDate = AppSettings.GetValue<bool>("Advanced.Serialization.VelbeNor.Interfaces.DrOutput.MachineLoad.ShouldConsiderFirstFreeDate");
                        // When on, a set exact date fills the first slot and the free day the
                        // second; when unset, both slots shift to the day and two-day dates.
                        if (shouldConsiderFirstFreeDate)
                        {
                            if (!firstFreeDate.HasValue)
                            {
                                machine.FirstFreeDate = firstFreeDayDate;
                                machine.SecondFreeDate = firstFree2DaysDate;
                            }
                            else
                            {
                                machine.FirstFreeDate = firstFreeDate;
                                machine.SecondFreeDate = firstFreeDayDate;
                            }
                        }
                        else
                        {
                            // Prefers the free day, e.g. day unset but exact date set gives the
                            // exact date.
                            machine.FirstFreeDate = firstFreeDayDate.HasValue ? firstFreeDayDate : firstFreeDate;
                            machine.SecondFreeDate = firstFree2DaysDate;
                        }
                    }
                }

                // One save covers every machine updated above; -1 counts as failure.
                if (await dbContext.SaveChangesAsync() == -1)
                {
                    machineLoad.AddError("SaveChanges Error");

                    return false;
                }
                else
                {
                    return true;
                }

            }
            catch (Exception e)
            {
                // Exceptions from the lookup or the save end up here.
                machineLoad.AddError(e.Message);

                return false;
            }
        }
    }
}
