/*
 * Marks the MAUI activity that Android starts at launch.
 */
using Android.App;

namespace DraleRen.Maui
{
    [Activity(MainLauncher = true)]
    public class MainActivity : MauiAppCompatActivity
    {
    }
}
