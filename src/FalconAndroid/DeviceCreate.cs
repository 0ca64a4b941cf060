/*
 * Builds the setup dialog from the first stored device: it shows that device's serial and
 * initials, or a newly generated serial when there is none. On Continue, a typed login is saved to
 * Config, and the dialog is dismissed before mOnCreateDeviceComplete fires. The saved values are
 * what DeviceFacade.SendLogin later reads from Config. The event's SendLogin flag and the device
 * type both follow from whether a login was entered.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using ComunicationProtocol;
using Model;

namespace FalconAndroid
{
    /// <summary>
    /// What the device setup dialog hands to MainActivity when Continue is pressed.
    /// </summary>
    public class OnDeviceCreateEventArgs : EventArgs
    {
        public string EnterpriseInitials { get; set; }
        public int DeviceType { get; set; }
        public string FirstMacAddress { get; set; }
        /// <summary>
        /// True only when a non-blank login was typed. The device type is then PUSH_DEFY rather
        /// than CELLPHONE.
        /// </summary>
        public bool SendLogin { get; set; }

        public OnDeviceCreateEventArgs(string enterpriseInitials, int deviceType, string firstMacAddress, bool sendLogin)
        {
            EnterpriseInitials = enterpriseInitials;
            DeviceType = deviceType;
            FirstMacAddress = firstMacAddress;
            SendLogin = sendLogin;
        }
    }

    /// <summary>
    /// Device setup dialog: the enterprise initials and, for a push device, the login of a device
    /// user. A filled login makes a push device and keeps the credentials in Config; no login makes
    /// a phone device.
    /// </summary>
    public class DeviceCreate : DialogFragment
    {
        public event EventHandler<OnDeviceCreateEventArgs> mOnCreateDeviceComplete;
        private Device device;

        /// <summary>
        /// The device may be null, for a first setup or when there is no database yet. The view
        /// then generates a serial.
        /// </summary>
        public DeviceCreate(Device device)
        {
            this.device = device;
        }

        /// <summary>Used when Android restores the fragment, for example after a rotation.</summary>
        public DeviceCreate() : this(MainDbModel.databaseManager?.GetFirstDevice())
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.DeviceCreate, container, false);

            EditText txtEnterpriseInitials = view.FindViewById<EditText>(Resource.Id.txtEnterpriseInitials);
            EditText txtLogin = view.FindViewById<EditText>(Resource.Id.txtLogin);
            EditText txtPassword = view.FindViewById<EditText>(Resource.Id.txtPassword);
            TextView deviceSerialNumber = view.FindViewById<TextView>(Resource.Id.deviceSerialNumber);
            Button btnDialogContinue = view.FindViewById<Button>(Resource.Id.btnDialogContinue);

            // Without a device, the serial is generated anew each time the view is built, and the
            // same text is handed on in the event.
            string serialNumber = device?.identification ?? Utils.GenerateMACAddress();
            deviceSerialNumber.Text = serialNumber;
            if (device != null)
            {
                txtEnterpriseInitials.Text = device.info;
            }

            btnDialogContinue.Click += (sender, e) =>
            {
                // The login is trimmed, so a login of only spaces counts as none. Credentials
                // saved earlier in Config then stay as they were.
                string login = txtLogin.Text.Trim();
                bool sendLogin = login.Length > 0;
                if (sendLogin)
                {
                    saveConfig(Command.FUNCT_USERNAME, login);
                    // The password is stored as an MD5 of the untrimmed text, and that hash is
                    // what SendLogin sends.
                    saveConfig(Command.FUNCT_PASSWORD, Utils.GetMd5(txtPassword.Text));
                }
                // The credentials are already saved when the handler runs, so a handler that logs
                // in at once finds them in Config.
                Dismiss();
                mOnCreateDeviceComplete?.Invoke(this, new OnDeviceCreateEventArgs(txtEnterpriseInitials.Text.Trim(),
                    sendLogin ? Device.PUSH_DEFY : Device.CELLPHONE, serialNumber, sendLogin));
            };
            return view;
        }

        /// <summary>
        /// Same upsert as execute's SET_OPTION: update the row when the name exists, insert it
        /// otherwise.
        /// </summary>
        private static void saveConfig(string name, string value)
        {
            Config config = MainDbModel.databaseManager.GetConfigParameter(name);
            if (config == null)
            {
                MainDbModel.databaseManager.SaveConfig(new Config { name_parameter = name, value_parameter = value });
            }
            else
            {
                config.value_parameter = value;
                MainDbModel.databaseManager.UpdateConfig(config);
            }
        }
    }
}
