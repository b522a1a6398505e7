using System.ComponentModel.DataAnnotations.Schema;

namespace ERP.Database
{
    public partial class CyroNorion
    {
        /// <summary>The connector's name: the part of CyroNorClass ("Class#Request") before '#'.</summary>
        [NotMapped]
        public string ClassName => CyroNorClass?.Split('#')[0];

        /// <summary>The request's name: the part of CyroNorClass ("Class#Request") after '#', null without one.</summary>
        [NotMapped]
        public string RequestName {
            get {
                int separator = CyroNorClass?.IndexOf('#') ?? -1;
                return separator < 0 ? null : CyroNorClass.Substring(separator + 1);
            }
        }
    }
}
