/*
 * Holds a driver's name and driving license text.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Driver
    {
        public int Id { get; set; }
        public string DrivingLicense { get; set; }
        public string Name1 { get; set; }
    }
}
