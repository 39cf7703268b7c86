/*
 * Stand-in for DevComponents' ChromelessWindow (DotNetBar for WPF): the program's windows derive
 * from it, and here it is a plain WPF Window with the system frame.
 */
using System.Windows;

namespace DevComponents.WPF.Controls
{
    public class ChromelessWindow : Window
    {
    }
}
