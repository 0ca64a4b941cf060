/*
 * Activity that shows the employee list in pages, with a search box, through EmployeeList, a
 * subclass of the paged swipe list. OnCreate inflates the layout, hands the views to EmployeeList,
 * initializes the media plugin, and writes a not-connected message into the search box when the
 * list is empty. The location, GPS/camera and response callbacks have empty bodies. OnStop ends
 * the facade session, stops the GPS helper when one is set and clears pending messages.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using System;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using AndroidX.SwipeRefreshLayout.Widget;
using FalconApplication;
using NLog;
using ComunicationProtocol;
using Plugin.Media;

namespace FalconAndroid
{
	[Activity(Label = "@string/employee_list", Theme = "@style/AppTheme")]
	public class VerifyActivity : AppCompatActivity, ILocationListener, IGPSCameraCallBack, IFFCallBack
	{
		private static Logger logger = LogManager.GetCurrentClassLogger();
		ListView employListView;
		EditText etSearchEmployee;

		GPSCameraDevice gpsCamera;
		EmployeeList employeeList;
		Android.Media.MediaPlayer _player;

		protected override async void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			this.RequestWindowFeature(WindowFeatures.NoTitle);
			this.SetContentView(Resource.Layout.EmployeeList);

			employeeList = new EmployeeList(this, gpsCamera);

			FalconFacade.Instance.CloudLogEvent("VerifyActivity", null);

			employListView = FindViewById<ListView>(Resource.Id.employeeListView);
			etSearchEmployee = FindViewById<EditText>(Resource.Id.etSearchEmployee);

			var swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayoutID);

			// Loads the first page synchronously, so the list has its adapter before the count
			// check below, unless loading threw and was logged.
			employeeList.OnCreate(this, swipeRefreshLayout, employListView, etSearchEmployee);

			await CrossMedia.Current.Initialize();
			// An empty first page shows the not-connected text in the search box.
			if (employListView.Adapter.Count == 0)
			{
				etSearchEmployee.Text = GetString(Resource.String.not_connected_described);
			}
		}

		public void GPSCallBack(bool success)
		{
		}

		public void ProcessResponse(int result, string message = null, int code = 0)
		{
		}

		private void ShowResult(string attType, int ok, string msg)
		{
		}

		public void OnLocationChanged(Location location)
		{
		}

		public void OnProviderDisabled(string provider)
		{
		}

		public void OnProviderEnabled(string provider)
		{
		}

		public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
		{
		}



		protected override void OnStop()
		{
			base.OnStop();
			// Ends the facade session on every stop, including when another activity covers this
			// one.
			FalconFacade.Instance.endSession();

			// The GPS helper is stopped only when one has been set.
			if (gpsCamera != null)
				gpsCamera.OnStop();

			FalconApplication.Msg.Clear();
		}
	}
}
