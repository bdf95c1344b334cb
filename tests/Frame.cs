using System.Linq;
using System.Windows.Forms;
using Framewrok;

namespace Tests
{
    /// <summary>
    /// The frame, started once for the whole test run the way Program.Main starts it, with the
    /// simulated MK95 plugged in.
    /// </summary>
    static class Frame
    {
        public static FormFrame Form;

        public static FormFrame Start()
        {
            if (Form == null)
            {
                Device.Setup();
                Ui.Run(() =>
                {
                    Form = new FormFrame();
                    Form.init_show();
                    Ui.Pump(() => Device.Lines().Count(l => l.Contains("slot=0 Notify")) == 2 && FormFrame.bConnectDevice[0], 20000);
                });
            }
            return Form;
        }

        /// <summary>
        /// Posts a message to the HID window as the UI does, and waits until the device log has
        /// grown by the expected number of lines of the given kinds.
        /// </summary>
        public static string[] SendToHid(uint message, int wParam, int lParam, System.Func<string[], bool> done)
        {
            string[] result = null;
            Ui.Run(() =>
            {
                int before = Device.Lines().Length;
                FormFrame.RunHIDMessage(message, wParam, lParam);
                Ui.Pump(() => done(result = Device.Lines().Skip(before).ToArray()));
            });
            return result;
        }
    }
}
