/// <summary>
/// Sealed type whose constructor passes a theme resource-dictionary path to its base.
/// </summary>
public sealed class DefaultSonarPlot
	: GraphicsException
{
	public DefaultSonarPlot()
		: base("/GalteZo;component/Themes/Theme.Dictionary.xaml")
	{
	}
}
