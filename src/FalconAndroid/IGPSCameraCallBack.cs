/*
 * Declares a one-method callback interface that receives a boolean flag.
 */
namespace FalconAndroid
{
    interface IGPSCameraCallBack
    {
        void GPSCallBack(bool v);
    }
}
