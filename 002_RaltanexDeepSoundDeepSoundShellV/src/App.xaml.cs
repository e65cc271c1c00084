using System.Windows;

namespace Raltanex.DeepSound.DeepSoundShell
{
    public partial class App : Application
    {
    }
}
