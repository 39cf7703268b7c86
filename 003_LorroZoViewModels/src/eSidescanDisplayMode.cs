/*
 * Declares three sidescan display modes: Earliest, Latest and Closest.
 */
namespace LorroZo.ViewModels
{
    public enum eSidescanDisplayMode { Earliest, Latest, Closest }
}
