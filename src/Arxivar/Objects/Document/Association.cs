/*
 * Type with no members; Field keeps a list of it, which starts empty.
 */
namespace CyroNor.Arxivar.Objects.Document
{
    public class Association
    {
        public Association()
        {
        }
    }
}
