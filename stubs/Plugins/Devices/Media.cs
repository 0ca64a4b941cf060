// Stand-in for the Plugin.Media camera plug-in: the phone's camera is StandIn.Phone.CameraFile,
// the picture it returns (none: no camera).
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using StandIn;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear, Front
    }

    public enum PhotoSize
    {
        Small, Medium, Large, Full, Custom, MaxWidthHeight
    }

    public class StoreCameraMediaOptions
    {
        public bool AllowCropping { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int MaxWidthHeight { get; set; }
        public bool RotateImage { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }
    }
}

namespace Plugin.Media
{
    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        public bool IsCameraAvailable => Phone.CameraFile != null;

        public bool IsTakePhotoSupported => true;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// The options are ignored here, so nothing is resized, cropped or rotated; the real
        /// plug-in opens the camera app, applies them and gives null on cancel.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var file = Phone.CameraFile;
            Phone.Show("[camera] " + (file ?? "sin cámara"));
            return Task.FromResult(file != null && File.Exists(file) ? new MediaFile(file) : null);
        }
    }
}
