// Stand-in for MahApps.Metro's MahApps.Metro.Controls (no registry serves it here): a plain window base for the
// Synctool shell; the styling the vendor adds is not reproduced.
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
