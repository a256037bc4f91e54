/*
 * Shell page built from its XAML markup, which the constructor loads.
 */
namespace LorveMex
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
          InitializeComponent();
        }
    }
}
