/*
 * Declares device access for taking a picture, detecting faked GPS with a reason, and reading
 * latitude and longitude as strings.
 */
using Plugin.Media;
using System;
using System.Threading.Tasks;

namespace FalconApplication
{
    public interface IGPSCameraDevice
    {
        Task<String> TakePicture();
        Boolean IsFakeGPS(out String reason);
        Task<(String latitude, String longitude)> GetLocation();
    }

}
