/*
 * Launcher screen that prepares the app and routes users to enrollment or verification. OnCreate
 * sets up logging and the local database model. It ensures a device record exists, opening the
 * setup dialog when none is stored, and shows the terms dialog for a configured device. It then
 * wires the two buttons, flags rooted devices or mock-location apps, requests permissions, starts
 * attendance sync, reports stored crashes and checks for updates once per process. The field
 * deviceObj is shared by the device, terms and sync helpers. The field employsCount decides
 * whether verification opens EmployActivity directly or opens VerifyActivity first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Android.Net;

using ComunicationProtocol;
using FalconMobile.webConnection;
using Newtonsoft.Json;
using NLog;

namespace FalconAndroid
{
    using FalconApplication;

    [Activity(Label = "Falcon Mobile", MainLauncher = true, Icon = "@drawable/icon", Theme = "@style/AppTheme")]
    public class MainActivity : AppCompatActivity
    {
        private Button buttonEnroll;
        private Button btnVerify; 
        /// <summary>
        /// First stored device, or null until the setup dialog completes. getDevice and the setup
        /// completion handler assign it. StartDevSyncService dereferences it, so that method is
        /// only reached once a device exists.
        /// </summary>
        private Model.Device deviceObj;
        private ListView employListView;
        /// <summary>
        /// Number of stored persons. OnResume and the verify click both refresh it. Zero hides the
        /// verify button, one jumps straight to EmployActivity, and more than one changes the label
        /// and opens VerifyActivity.
        /// </summary>
        private int employsCount;
        private string VersionNumber;
        /// <summary>
        /// Request code passed to RequestPermissions and matched again in
        /// OnRequestPermissionsResult to recognise this request's answer.
        /// </summary>
        private int REQUEST_LOCATION = 1234;
        private AttendanceList attendanceList = new AttendanceList();
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so it outlives recreation of this activity within the same process. It is set
        /// only after the first update check finishes.
        /// </summary>
        private static Boolean checkedUpdate = false;

        /// <summary>
        /// Declared async void, so everything after the first await runs later on the UI thread. It
        /// can still run after the screen is already visible and in use.
        /// </summary>
        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The version name feeds the log line, DeviceFacade.VERSION and CreateModel below.
            PackageInfo packageInfo = ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, PackageInfoFlags.MetaData);
            VersionNumber = packageInfo.VersionName;
            FalconFacade.configLog();
            FalconFacade.Instance.logInfo("MainActivity OnCreate " + VersionNumber, logger);
            FalconFacade.Instance.CloudInitialize("APP_CENTER_APP_SECRET", null);

            FalconFacade.Instance.CloudLogEvent(nameof(MainActivity), null);

            DeviceFacade.VERSION = VersionNumber;
            // Runs before the first databaseManager call in this method; verifyDevice and the
            // person counts below read through it.
            Model.MainDbModel.CreateModel(VersionNumber);

            // Android requires window features to be requested before SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_main);

            buttonEnroll = FindViewById<Button>(Resource.Id.btnEnroll);
            btnVerify = FindViewById<Button>(Resource.Id.btnVerify);
            // Must precede verifyTermsAndConditions, which shows the terms only when deviceObj is
            // set. With no stored device, the setup dialog opens here and the terms check runs
            // again from its completion handler.
            verifyDevice();
            verifyTermsAndConditions();

            employListView = FindViewById<ListView>(Resource.Id.lstAttendances);
            AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout swipe = FindViewById<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>(Resource.Id.swipe2);

            // The attendance list takes the swipe layout and list view; touch events reach it
            // through OnTouchEvent below.
            attendanceList.OnCreate(this, swipe, employListView, null);

            employsCount = Model.MainDbModel.databaseManager.GetCount<Model.Person>();
            if (employsCount > 1)
            {
                btnVerify.Text = GetString(Resource.String.Verify);
            }

            buttonEnroll.Click += (b, e) =>
            {
                FalconFacade.Instance.log("Enroll Click", logger);
                StartActivity(typeof(EnrollActivity));
            };
            btnVerify.Click += (b, e) =>
            {
                // Recounted at click time because enrollment may have added a person since
                // OnCreate.
                employsCount = Model.MainDbModel.databaseManager.GetCount<Model.Person>();
                FalconFacade.Instance.log("Verify Click employsCount" + employsCount.ToString() , logger);
                // With exactly one person, verification skips the selection screen and passes that
                // person's ID with the verify operation and a PersonalCellPhone flag of 1. Any
                // other count goes to VerifyActivity.
                if (employsCount == 1)
                {
                    List<Model.Person> employs = Model.MainDbModel.databaseManager.GetPerson();
                    if (employs.Count > 0)
                    {
                        Android.Content.Intent intentE = new Android.Content.Intent(this, typeof(EmployActivity));
                        intentE.PutExtra("EmployID", employs[0].ID);
                        intentE.PutExtra("Operation", Model.EConstants.OP_VERIFY);
                        intentE.PutExtra("PersonalCellPhone", 1);
                        StartActivity(intentE);
                    }
                }
                else
                {
                    StartActivity(typeof(VerifyActivity));
                }
            };

            // The rooted and mock-location checks run only when the facade does not switch them
            // off.
            if (!FalconFacade.Instance.isNotCheckFakeEnabled()) {
                string reason = "";
                Boolean rootedDevice = AndroidCommon.isDeviceRooted(out reason);
                if (rootedDevice)
                {
                    FalconFacade.Instance.CloudLogEvent("Rooted Device", new Dictionary<string, string> { { "Reason", reason } });
                    FalconFacade.Instance.log("rootedDevice " + reason, logger);
                }

                Boolean mockLocation = AndroidCommon.AreThereMockPermissionApps(ApplicationContext, ContentResolver, out string mockReason);
                if (mockLocation)
                {
                    FalconFacade.Instance.CloudLogEvent("Mock Location", new Dictionary<string, string> { { "Reason", mockReason } });
                    FalconFacade.Instance.log("Mock Location " + mockReason, logger);
                }

                // Only verification is disabled; enrollment stays available. The reasons are
                // joined with a space and trimmed, so an empty reason leaves no stray space.
                if (mockLocation || rootedDevice)
                {
                    btnVerify.Enabled = false;
                    Msg.Send(this, GetString(Resource.String.DeviceNoValid) + " " + (reason + " " + mockReason).Trim(), ToastLength.Long, logger);
                }
            }

            // Without the permission, this returns before attendance sync, crash reporting and the
            // update check. Those steps run on a later OnCreate once permission is granted.
            if (!checkPermissions())
            {
                FalconFacade.Instance.CloudLogEvent("No Permissions", null);
                return;
            }

            // The attendance sync service starts only when unprocessed attendance records are
            // waiting.
            if (Model.MainDbModel.databaseManager.GetNotProcessedAttCount() > 0)
            {
                AndroidCommon.StartAttSyncService(this);
            }

            // A non-empty result means a stored crash was handled, and the user gets a short
            // apology toast.
            String error = await FalconFacade.Instance.ManageCrashAsync();
            if (error != null && error.Length > 0)
            {
                FalconFacade.Instance.logError("Error=" + error, logger);
                FalconApplication.Msg.Send(this, "Pedimos disculpas. Estamos Trabajando para resolver los inconvenientes", ToastLength.Short, null);
            }            
            // The update check is skipped on later activity creations in the same process; see
            // checkedUpdate.
            if (!checkedUpdate)
            {
                await CheckForUpdates(VersionNumber).ConfigureAwait(false);
                checkedUpdate = true;
            }
              
        }

        /// <summary>
        /// Every exception is caught and sent to both the cloud and the local log, so a failed
        /// check never reaches OnCreate or the menu handler. A newer store version opens the store
        /// page; otherwise an up-to-date toast is shown.
        /// </summary>
        private async Task CheckForUpdates(string VersionNumber)
        {
            try
            {
                if (EmployApp.Current.checkNetwork())
                {
                    FalconFacade.Instance.CheckForUpdate();
                    // ConfigureAwait(false) lets the continuation resume off the UI thread, which
                    // is why the toast below is posted through BeginInvokeOnMainThread.
                    bool bnewVersion = await GPVersionCheck.IsNewVersionAvailable(VersionNumber, Xamarin.Essentials.AppInfo.PackageName).ConfigureAwait(false);
                    if (bnewVersion)
                    {
                        Intent update = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + PackageName));
                        // NewTask lets the store page start as its own task.
                        update.AddFlags(ActivityFlags.NewTask);
                        StartActivity(update );

                    }
                    else
                    {
                        Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                        {
                            FalconApplication.Msg.Send(this, "FalconMobile Esta Actualizado a la Version " + VersionNumber, ToastLength.Short, null);
                        });
                    }
                    
                }
                else
                {
                    Msg.Send(this, GetString(Resource.String.NoNetwork), ToastLength.Long, logger);
                }
                
            }
            catch (Exception e)
            {
                FalconFacade.Instance.CloudLogError(e, null, true, true);
                FalconFacade.Instance.logError(e.Message, logger);
            }
        }

        /// <summary>
        /// Forwards every touch to the attendance list and returns false, so the event is never
        /// reported as consumed.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            attendanceList.OnTouchEvent(e);
            return false;
        }
        /// <summary>
        /// On first run it stores TermsAndConditions as F. The dialog is shown while the value is F
        /// and a device exists; accepting stores T.
        /// </summary>
        void verifyTermsAndConditions()
        {
            Model.Config employConfig = Model.MainDbModel.databaseManager.GetConfigParameter("TermsAndConditions");
            if (employConfig == null)
            {
                employConfig = new Model.Config();
                employConfig.name_parameter = "TermsAndConditions";
                employConfig.value_parameter = "F";
                Model.MainDbModel.databaseManager.SaveConfig(employConfig);
            }

            if (employConfig.value_parameter == "F" && deviceObj != null)
            {
                showTermsAndConditions();
            }
        }
        void verifyDevice()
        {
            deviceObj = getDevice();

            if (deviceObj != null)
                this.StartDevSyncService();
        }
        /// <summary>
        /// With no stored devices, it opens the setup dialog and returns deviceObj unchanged, which
        /// is null at startup. Otherwise the loop with break takes just the first device.
        /// </summary>
        Model.Device getDevice() 
        {
            List<Model.Device> devices = Model.MainDbModel.databaseManager.GetDevices().ToList();
            if (devices.Count == 0)
                showDeviceConfig(null);
            else {
                foreach (Model.Device device in devices)
                {
                    deviceObj = device;
                    break;
                }
            }
            return deviceObj;
        }

        /// <summary>
        /// Removes any dialog already shown under the same tag so only one setup dialog is present.
        /// A null device opens an empty form and an existing one opens it for editing. The
        /// completion handler fires later, when the dialog reports back.
        /// </summary>
        void showDeviceConfig(Model.Device device)
        {
            try
            {
                AndroidX.Fragment.App.FragmentTransaction ft = this.SupportFragmentManager.BeginTransaction();
                AndroidX.Fragment.App.Fragment prev = this.SupportFragmentManager.FindFragmentByTag("Dialog Fragment Dev");
                if (prev != null)
                {
                    ft.Remove(prev);
                }
                ft.AddToBackStack(null);
                DeviceCreate deviceCreateDialog = new DeviceCreate(device);
                deviceCreateDialog.Show(ft, "Dialog Fragment Dev");

                deviceCreateDialog.mOnCreateDeviceComplete += deviceCreateDialog_mOnDeviceCreateComplete;
            }
            catch (Exception e)
            {
                FalconFacade.Instance.CloudLogError(e, null, true, true);
                FalconFacade.Instance.logError(e.Message, logger);
            }
        }

        // <summary>
        // Method on device setup dialog closure
        // </summary>
        // <param name="sender">Sender.</param>
        // <param name="e">Event Arguments</param>
        void deviceCreateDialog_mOnDeviceCreateComplete(object sender, OnDeviceCreateEventArgs e)
        {
            // The server host is derived from the enterprise initials: empty initials give the
            // bare host, and initials such as ab give ab plus a dot before it. The port is fixed
            // at 443.
            Model.Device _device = new Model.Device();
            _device.identification = e.FirstMacAddress;
            _device.activation_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            if (e.EnterpriseInitials == "")
                _device.ip_address = "attendance-server.example";
            else _device.ip_address = e.EnterpriseInitials + ".attendance-server.example";
            _device.info = e.EnterpriseInitials;
            _device.device_model = e.DeviceType;
            _device.ip_port = "443";

            // Creates the row when no device exists, otherwise updates the current one. In both
            // cases it re-reads the first device so deviceObj holds the stored row.
            if (deviceObj == null)
            {
                FalconFacade.Instance.CloudLogEvent("CreateDevice" , new Dictionary<String,String> { { "EnterpriseInitials", _device.info } });
                Model.MainDbModel.databaseManager.SaveDevice(_device);

                deviceObj = Model.MainDbModel.databaseManager.GetFirstDevice();
            }
            else
            {
                deviceObj.ip_address = _device.ip_address;
                deviceObj.info = _device.info;
                deviceObj.device_model = _device.device_model;
                deviceObj.identification = e.FirstMacAddress;
                Model.MainDbModel.databaseManager.UpdateDevice(deviceObj);

                deviceObj = Model.MainDbModel.databaseManager.GetFirstDevice();
            }

            // Only push-type devices whose dialog asked for it send a login. A failure shows the
            // returned text and returns, so the sync service and terms check below are skipped.
            if (e.SendLogin && deviceObj.device_model == Model.Device.PUSH_DEFY)
            {
                Msg.Send(this, GetString(Resource.String.SendingRequest), ToastLength.Long, logger);
                String ret = DeviceFacade.SendLogin(deviceObj);
                if (ret != Command.SUCCESS)
                {
                    Msg.Send(this, ret, ToastLength.Long, logger);
                    return;
                }
                else
                {
                    Msg.Send(this, GetString(Resource.String.CommitRequest), ToastLength.Long, logger);
                }
            }
            // After a first-time setup, this is where the terms dialog first appears, since
            // deviceObj was still null during OnCreate.
            try
            {
                this.StartDevSyncService();
                verifyTermsAndConditions();
            }
            catch (Exception ex)
            {
                FalconFacade.Instance.CloudLogError(ex, null, true, true);
                FalconFacade.Instance.logError(ex.Message, logger);
            }

        }

        /// <summary>
        /// Shown only on API 23 and above; below that the stored value stays F and no dialog
        /// appears.
        /// </summary>
        void showTermsAndConditions()
        {
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                try
                {
                    AndroidX.Fragment.App.FragmentTransaction ft = this.SupportFragmentManager.BeginTransaction();
                    AndroidX.Fragment.App.Fragment prev = this.SupportFragmentManager.FindFragmentByTag("Dialog Fragment");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }
                    ft.AddToBackStack(null);
                    TermsAndConditions termsCreateDialog = new TermsAndConditions(deviceObj);
                    termsCreateDialog.Show(ft, "Dialog Fragment");

                    termsCreateDialog.mOnTermsUserResponse += termsCreateDialog_mOnTermsResponse;
                }
                catch (Exception e)
                {
                    FalconFacade.Instance.CloudLogError(e, null, true, true);
                    FalconFacade.Instance.logError(e.Message, logger);
                }
            }
        }

        /// <summary>
        /// A response of 0 ends the process; any other value stores T, so the dialog is not shown
        /// again.
        /// </summary>
        void termsCreateDialog_mOnTermsResponse(object sender, OnUserResponseTermsEventArgs e)
        {
            if (e.mResponse == 0)
            {
                System.Environment.Exit(0);
            }
            else
            {
                Model.Config employConfigNew = Model.MainDbModel.databaseManager.GetConfigParameter("TermsAndConditions");
                if (employConfigNew != null)
                {
                    employConfigNew.value_parameter = "T";
                    Model.MainDbModel.databaseManager.UpdateConfig(employConfigNew);
                }
            }

        }

        /// <summary>
        /// Only PUSH_DEFY devices run SyncDeviceService; other models start nothing.
        /// </summary>
        private void StartDevSyncService()
        {
            if (deviceObj.device_model == Model.Device.PUSH_DEFY)
            {
                Android.Content.Intent intent = new Android.Content.Intent(this, typeof(SyncDeviceService));
                StartService(intent);
            }
        }

        /// <summary>
        /// Returns true below API 23 or when storage write access is already granted. Otherwise it
        /// requests storage and fine location together and returns false. The user's answer arrives
        /// in OnRequestPermissionsResult.
        /// </summary>
        private bool checkPermissions()
        {
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                var storageState = this.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage);
                if (storageState == Permission.Granted)
                {
                    return true;
                }
                else
                {
                    string[] permissions = new string[] { Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.AccessFineLocation };

                    // Provide an additional rationale to the user if the permission was not granted
                    // and the user would benefit from additional context for the use of the permission.
                    // For example if the user has previously denied the permission.
                    if (ShouldShowRequestPermissionRationale(Android.Manifest.Permission.AccessFineLocation))
                    {
                        FalconFacade.Instance.log("Displaying camera permission rationale to provide additional context.", logger);
                        FalconApplication.Msg.Send(this, GetString(Resource.String.LocationGranted), ToastLength.Long, logger);
                        RequestPermissions(permissions, REQUEST_LOCATION);
                    }
                    else
                    {
                        RequestPermissions(permissions, REQUEST_LOCATION);
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs after OnCreate and each return to this screen, so counts reflect enrollments made
        /// in other activities.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // Update employees count in case employees added
            employsCount = Model.MainDbModel.databaseManager.GetCount<Model.Person>();


            if (employsCount == 0)
            {
                btnVerify.Visibility = ViewStates.Gone;


            }
            else
            {
                btnVerify.Visibility = ViewStates.Visible;

            }

            if (employsCount > 1)
            {
                btnVerify.Text = GetString(Resource.String.Verify);
            }
        }

        /// <summary>
        /// Asks for confirmation before leaving; FinishAffinity closes this activity and those
        /// below it in the same task.
        /// </summary>
        public override void OnBackPressed()
        {
            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);
            Android.App.AlertDialog alert = dialog.Create();
            alert.SetTitle("");
            alert.SetIcon(17301659);
            alert.SetMessage("Desea salir?");
            alert.SetButton("Aceptar", (s, ev) =>
            {
                this.FinishAffinity();
            });
            alert.SetButton2("Cancelar", (s, ev) => { });
            alert.Show();
        }

        /// <summary>
        /// Only logs the outcome; none of the startup steps skipped in OnCreate are re-run here.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode == REQUEST_LOCATION)
            {
                FalconFacade.Instance.log("Received response for Location permission request.", logger);

                // Check if every requested permission has been granted
                if (grantResults.Length > 0 && grantResults.All(result => result == Permission.Granted))
                {
                    FalconFacade.Instance.log("Location permission has now been granted.", logger);
                }
                else
                {
                    FalconFacade.Instance.log("Location permission was NOT granted.", logger);
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_main, menu);
            // Zero-based, so this colours the third entry of the first menu item's submenu red.
            int position = 2;
            IMenuItem item = menu.GetItem(0).SubMenu.GetItem(position);
            SpannableString spanString = new SpannableString(item.ToString());
            spanString.SetSpan(new ForegroundColorSpan(Color.Red), 0, spanString.Length(), 0);
            item.SetTitle(spanString);

            return base.OnCreateOptionsMenu(menu);
        }

        public override  bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menuLog:
                    FalconFacade.Instance.CloudLogEvent("DEBUG", null);
                    // Sets WebConnectionBase.StartTime; OnPrepareOptionsMenu later reads
                    // isLogActive to show the checkmark.
                    WebConnectionBase.StartTime = DateTime.Now;
                    return true;
                case Resource.Id.menuDeleteDatabase:
                    FalconFacade.Instance.CloudLogEvent("Delete Database", null);
                    DeleteDatabase();
                    return true;
                case Resource.Id.menuUploadLogFile:
                    // Started without awaiting so the menu returns at once; its exceptions are not
                    // observed here.
                    _ = OnOptionsItemSelectedAsync(item);
                    return true;
                case Resource.Id.menuSetup:
                    showDeviceConfig(deviceObj);
                    return true;
                case Resource.Id.menuAbout:
                    Intent intent = new Intent(this, typeof(AboutActivity));
                    StartActivity(intent);
                    return true;
                case Resource.Id.menuUpdate:
                    _ = OnOptionsItemSelectedAsync(item);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Handles the two menu entries that need awaiting: the update check and the log zip
        /// upload.
        /// </summary>
        private async Task OnOptionsItemSelectedAsync(IMenuItem item)
        {

            var id = item.ItemId;

            if (id == Resource.Id.menuUpdate)
            {
                await CheckForUpdates(VersionNumber).ConfigureAwait(false);   
            }
            else if (id == Resource.Id.menuUploadLogFile)
            {
                FalconFacade.Instance.CloudLogEvent("Send Zip Log", null);
                // A toast appears only on success; a false result shows nothing.
                if (await FalconFacade.Instance.logZipWeb())
                {
                    FalconApplication.Msg.Send(this, "Log Enviado Correctamente", ToastLength.Long, logger);
                    
                }
            }
        }


        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            // Re-read each time the menu is prepared, so the checkmark follows the current log
            // state.
            var isLogActive = WebConnectionBase.isLogActive();
            menu.FindItem(Resource.Id.menuLog).SetChecked(isLogActive);
            return true;
        }

        /// <summary>
        /// Confirming deletes the local database and ends the process, so the app next opens from a
        /// fresh launch.
        /// </summary>
        void DeleteDatabase()
        {
            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);
            Android.App.AlertDialog alert = dialog.Create();
            alert.SetTitle("");
            alert.SetIcon(17301659);
            alert.SetMessage("Desea borrar la Base de datos Local?");
            alert.SetButton("OK", (s, ev) =>
            {
                FalconFacade.Instance.DeleteDatabase();
                System.Environment.Exit(0);
            });
            alert.SetButton2("Cancelar", (s, ev) => { });
            alert.Show();
        }



    }
}
