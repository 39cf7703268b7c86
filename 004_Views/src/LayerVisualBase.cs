/*
 * Base for WPF drawing visuals that each draw one layer of a sonar plot, keeping the owning plot
 * for Refresh.
 */
using LorroZo.Models;
using GalteZo;
using System.Windows.Media;

public abstract class LayerVisualBase : System.Windows.Media.DrawingVisual
{
    protected SonarPlotBase Owner;
    public abstract void Refresh();
    protected LayerVisualBase(SonarPlotBase owner)
    {
        Owner = owner;
    }
}
