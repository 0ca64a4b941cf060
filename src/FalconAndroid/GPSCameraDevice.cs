/*
 * Collects a GPS fix and a front-camera photo for an activity, and reports whether a location is
 * usable through IGPSCameraCallBack.GPSCallBack. OnCreate must run first: it stores the activity,
 * callback and listener, gets the LocationManager, starts the Geolocator cache, requests one fix
 * and initializes the media plugin. Coordinates are kept as strings in _latitude and _longitude.
 * Location reads fill them and pass through UpdateLatLong, which normalizes them and fires the
 * callback. The provider-status callbacks clear them, so GetLocation then returns an empty pair.
 * OnStop removes the listener's updates and clears the Geolocator.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Plugin.Media;
using System;
using System.Threading.Tasks;
using Android.Widget;
using System.Threading;
using FalconApplication;
using BetterGeolocator;
using NLog;

namespace FalconAndroid
{
	class GPSCameraDevice : IGPSCameraDevice
	{
		/// <summary>
		/// Created in OnCreate; GetLocation, OnStop and the location reads all depend on it, so
		/// none of them can run before OnCreate.
		/// </summary>
		private Geolocator Geolocator { get; set; }
		/// <summary>
		/// An empty string means no usable fix; UpdateLatLong and GetLocation both treat an empty
		/// value as failure.
		/// </summary>
		private volatile string _latitude = "";
		private volatile string _longitude = "";
		private static Logger logger = LogManager.GetCurrentClassLogger();
		private Activity activity;
		private IGPSCameraCallBack callback;
		private ILocationListener locationListener;
		private LocationManager locMgr;
		public async void OnCreate(Activity activity, IGPSCameraCallBack callback, ILocationListener locationListener)
		{
			this.activity = activity;
			this.callback = callback;
			this.locationListener = locationListener;
			// Kept for OnResume, which checks the GPS provider, and for OnStop, which removes the
			// listener's updates.
			locMgr = activity.GetSystemService(Context.LocationService) as LocationManager;

			Geolocator = new Geolocator();
			Geolocator.StartCacheLocation(100);

			// OnCreate is async void, so the caller regains control at this first await and cannot
			// observe completion or exceptions; the media plugin is initialized only after the fix
			// request finishes.
			await GetLocationViewAsync();

			await CrossMedia.Current.Initialize();
		}

		private async Task GetLocationViewAsync()
		{
			// Waits at most 30 seconds; a null result leaves the stored coordinates untouched and
			// sends neither a message nor a callback.
			var location = await Geolocator.GetLocation(TimeSpan.FromSeconds(30));
			if (location != null)
			{
				if (location.Status != GeolocationStatus.Available)
				{
					FalconApplication.Msg.Send(activity, activity.GetString(Resource.String.msg_gps), ToastLength.Long, logger);
					callback.GPSCallBack(false);
				}
				else
				{
					// ToString follows the current culture and may produce a comma separator, for
					// example 41,5; UpdateLatLong turns that into 41.5.
					_latitude = location.Coordinate.Latitude.ToString();
					_longitude = location.Coordinate.Longitude.ToString();
					UpdateLatLong();
				}
			}
		}

		/// <summary>
		/// Shows a message, then on a pool thread waits 5 seconds and up to 30 more for a fix; the
		/// result is applied on the UI thread because it raises toasts and the callback.
		/// </summary>
		private async void GetLocationBackgroundButtonOnClick()
		{
			FalconApplication.Msg.Send(activity, activity.GetString(Resource.String.not_msg_again_log), ToastLength.Long, logger);
			await Task.Run(async () =>
			{
				Thread.Sleep(5 * 1000);
				var location = await Geolocator.GetLocation(TimeSpan.FromSeconds(30));
				activity.RunOnUiThread(() =>
				{
					if (location == null || location.Status != GeolocationStatus.Available)
					{
						// location is not available or location could not be read
						FalconApplication.Msg.Send(activity, activity.GetString(Resource.String.msg_gps), ToastLength.Long, logger);
						callback.GPSCallBack(false);
						return;
					}
					_latitude = location.Coordinate.Latitude.ToString();
					_longitude = location.Coordinate.Longitude.ToString();
					UpdateLatLong();
				});

				if (location?.Status == GeolocationStatus.Available)
				{
					return;
				}
			});
		}

		/// <summary>
		/// Returns the photo as a base64 string, or null when the camera or photo capture is
		/// unsupported, or when TakePhotoAsync yields no file.
		/// </summary>
		public async Task<string> TakePicture()
		{
			FalconFacade.Instance.log(activity.PackageName + " GPSCAMERA TakePicture", logger);
			if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
			{
				FalconApplication.Msg.Send(activity, activity.GetString(Resource.String.not_msg_picture_file), ToastLength.Long, logger);
				return null;
			}
			else
			{
				// With PhotoSize.MaxWidthHeight and MaxWidthHeight 200, the image is scaled so its
				// longer side is at most 200 pixels.
				var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
				{
					AllowCropping = true,
					DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front,
					PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
					MaxWidthHeight = 200,
					RotateImage = true
				});
				if (file != null)
				{
					var attPhoto = AndroidCommon.ImageToBase64(file.GetStream());
					FalconFacade.Instance.CloudLogEvent("AttPhoto", null);
					return attPhoto;
				}
			}
			return null;
		}

		/// <summary>
		/// Any IllegalArgumentException from logging is swallowed so that the GPS check still runs;
		/// a disabled provider reports failure but does not clear the stored coordinates.
		/// </summary>
		internal void OnResume()
		{
			try
			{
				FalconFacade.Instance.log("OnResume", logger);
			}
			catch (Java.Lang.IllegalArgumentException) { }

			const string locationProvider = LocationManager.GpsProvider;
			if (!locMgr.IsProviderEnabled(locationProvider))
			{
				FalconApplication.Msg.Send(activity, activity.GetString(Resource.String.gps_disabled), ToastLength.Long, logger);
				callback.GPSCallBack(false);
			}
		}

		/// <summary>
		/// Returns false with an empty reason when the facade has the check switched off; otherwise
		/// the mock-app scan decides and fills reason.
		/// </summary>
		public bool IsFakeGPS(out string reason)
		{
			if (FalconFacade.Instance.isNotCheckFakeEnabled())
			{
				reason = "";
				return false;
			}
			return AndroidCommon.AreThereMockPermissionApps(activity.ApplicationContext, activity.ContentResolver, out reason);
		}

		public async Task<(string latitude, string longitude)> GetLocation()
		{
			var location = await Geolocator.GetLocation(TimeSpan.FromSeconds(30));
			// When no new fix arrives or it is unavailable, the last stored coordinates are still
			// returned, unless a provider callback has cleared them.
			if (location != null && location.Status == GeolocationStatus.Available)
			{
				_latitude = location.Coordinate.Latitude.ToString();
				_longitude = location.Coordinate.Longitude.ToString();
				UpdateLatLong();
			}
			FalconFacade.Instance.log("Lat,long = " + _latitude + "," + _longitude, logger);
			if (_latitude == "" || _longitude == "")
			{
				return ("", "");
			}
			return (_latitude, _longitude);
		}

		/// <summary>
		/// Called after every successful read; both values must be non-empty for the callback to
		/// get true.
		/// </summary>
		private void UpdateLatLong()
		{
			_latitude = _latitude.Replace(",", ".");
			_longitude = _longitude.Replace(",", ".");

			if (_latitude == "" || _longitude == "")
			{
				FalconApplication.Msg.Send(activity, activity.GetString(Resource.String.msg_gps), ToastLength.Long, logger);
				callback.GPSCallBack(false);
			}
			else
			{
				callback.GPSCallBack(true);
			}
		}
		
		/// <summary>
		/// An exception is logged, not rethrown; if RemoveUpdates throws, Geolocator.Clear is
		/// skipped.
		/// </summary>
		internal void OnStop()
		{
			try
			{
				locMgr.RemoveUpdates(locationListener);
				Geolocator.Clear();
			}
			catch (Exception ex)
			{
				FalconFacade.Instance.CloudLogError(ex, null);
				FalconFacade.Instance.logError(ex.Message, logger);
			}
		}

		/// <summary>
		/// Any status other than Available empties both coordinates, so GetLocation returns ("",
		/// "") until a new fix arrives.
		/// </summary>
		internal void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
		{
			if (status != Availability.Available)
			{
				_latitude = "";
				_longitude = "";
			}
		}

		/// <summary>
		/// Clearing here has the same effect as an unavailable status: the last fix is dropped.
		/// </summary>
		internal void OnProviderDisabled(string provider)
		{
			_latitude = "";
			_longitude = "";
		}
	}
}
