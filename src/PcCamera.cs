/*
 * Declares an empty class with only a parameterless constructor.
 */
using System.Drawing.Imaging;

namespace SmartCamera
{
    public class PcCamera
    {
        public PcCamera()
        {
        }
    }
}
