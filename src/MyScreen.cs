/*
 * Wraps a Screen so that its ToString returns the device name instead of the type name.
 */
using System.Windows.Forms;


namespace FogofDM {
    public class MyScreen {
        public Screen _Screen;

        public MyScreen(Screen scr) {
            _Screen = scr;
        }

        public override string ToString() {
            return _Screen.DeviceName;
        }
    }


}
