using py.Utils;
using System.Windows;

namespace py
{
    public partial class App : Application
    {
        /// <summary>
        /// Gives a first run its machine id, as Request.requestSynth does, before APP takes its
        /// snapshot and the first request keys its transport with machineId[3], [7], [11], [15].
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            if (UserInfo.GetSettingString("machineId").Length == 0)
            {
                UserInfo.UpdateSettingString("machineId", System.Guid.NewGuid().ToString("N"));
            }
            base.OnStartup(e);
        }
    }
}
