/*
 * Three document field origins, Uscita, Entrata and Interno, valued 0 to 2.
 */
namespace CyroNor.Arxivar.Objects.Document
{
    public enum OriginFieldDTO
    {
        Uscita,
        Entrata,
        Interno
    }
}
