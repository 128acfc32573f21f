using System.Windows;

namespace ServerSettingsTool
{
    public partial class App : Application
    {
    }
}
