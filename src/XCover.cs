using System.Windows.Media;
using System.Windows.Shapes;

namespace MatrixUpdate
{
    /// <summary>
    /// The look of the window's controls: the connection LED.
    /// </summary>
    public class XCover
    {
        public enum LED_Status
        {
            led_default,
            led_green
        }

        public static void setLedStatus(LED_Status status, Rectangle led)
        {
            if (status == LED_Status.led_green)
                led.Fill = Brushes.Green;
            else
                led.Fill = Brushes.Gray;
        }
    }
}
