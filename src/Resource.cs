/*
 * Empty resource class that inherits the generated Android resource constants, so they can be
 * reached as Resource members.
 */
using Google.Android.Material.AppBar;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Chip;
using Google.Android.Material.FloatingActionButton;

namespace LorveMex;

public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
{
}
