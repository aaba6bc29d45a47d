/*
 * Three states numbered 0 to 2: INICIO, RECIEN_PULDADO, then ARRASTRANDO.
 */
namespace Obvatia
{
    public enum EstadoArrastrar
    {
        INICIO = 0,
        RECIEN_PULDADO = 1,
        ARRASTRANDO = 2
    }
}
