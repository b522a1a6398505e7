/*
 * Reply whose guid CreateOrUpdate stores against the product transaction.
 */
namespace CyroNor.Peltezo.Objects.SpecialOrder
{
    public class Response
    {
        public string guid { get; set; }
    }
}
