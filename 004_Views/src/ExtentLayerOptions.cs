/*
 * Options of an extent layer (ExtentVisualProvider).
 */
public sealed class ExtentLayerOptions
{
}
