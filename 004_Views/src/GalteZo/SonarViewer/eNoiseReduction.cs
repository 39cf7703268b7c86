/*
 * Noise-reduction pass count choices, with x1 as the zero default ahead of x2.
 */
namespace GalteZo.SonarViewer
{
    public enum eNoiseReduction
    {
        x1 = 0,
        x2
    }
}
