using Android.App;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json.Linq;

namespace FalconAndroid
{
    using NLog;
    using System;
    using System.Threading.Tasks;
    using Android.Content;
    using Android.Views;
    using Android.Views.InputMethods;
    using FalconApplication;

    [Activity(Label = "Enroll")]
    public class EnrollActivity : Activity
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private Model.Person employ;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            FalconFacade.Instance.CloudLogEvent(nameof(EnrollActivity), null);

            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_enroll);

            Button btnCheck = FindViewById<Button>(Resource.Id.btnCheck);
            Button btnCode = FindViewById<Button>(Resource.Id.btnCode);
            EditText number = FindViewById<EditText>(Resource.Id.etNumber);
            EditText etCode = FindViewById<EditText>(Resource.Id.etCode);
            TextView tvEnterNumber = FindViewById<TextView>(Resource.Id.tvEnterNumber);

            btnCode.Visibility = ViewStates.Gone;
            etCode.Visibility = ViewStates.Gone;
            employ = new Model.Person();
            btnCheck.Click += async (b, e) =>
            {
                if (Model.MainDbModel.databaseManager.GetEmployByCellphone(number.Text) != null)
                {
                    Msg.Send(this, GetString(Resource.String.UserExists), ToastLength.Long, logger);
                    Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);
                    AlertDialog alert =  dialog.Create();
                    alert.SetTitle(GetString(Resource.String.UserExists));
                    alert.SetIcon(17301659);
                    alert.SetMessage("Desea Continuar?");
                    alert.SetButton("OK", async (s, ev) => 
                    {
                        await searchFalconEmployee(btnCheck, btnCode, number, etCode, tvEnterNumber);
                    });
                    alert.SetButton2("NO", (s, ev) => { });
                    alert.Show();
                }
                else 
                {
                    await searchFalconEmployee(btnCheck, btnCode, number, etCode, tvEnterNumber);
                }
            };

            btnCode.Click += async (b, e) =>
            {
                tvEnterNumber.Text = GetString(Resource.String.Enter_code);
                if (!EmployApp.Current.checkNetwork())
                {
                    Msg.Send(this, GetString(Resource.String.NoNetwork), ToastLength.Long, logger);
                    return;
                }
                Msg.Send(this, GetString(Resource.String.VerifyingCode), ToastLength.Long, logger);

                Model.Device device = Model.MainDbModel.databaseManager.GetFirstDevice();

                JObject o = await FalconFacade.Instance.registerCodeAsync(employ.CellPhone, etCode.Text, device.identification, device.device_model);
                if (o == null)
                {
                    Msg.Send(this, GetString(Resource.String.CheckInternetConn), ToastLength.Long, logger);
                    return;
                }
                else
                {
                    if (o["result"].ToString() == "OK")
                    {
                        Model.Person existingEmploy = Model.MainDbModel.databaseManager.GetEmployByDeviceUserId(o["deviceUserId"].ToString());
                        if (existingEmploy != null)
                        {
                            existingEmploy.CellPhone = employ.CellPhone;
                            employ = existingEmploy;
                        }
                        employ.code = etCode.Text;
                        employ.name = o["name"].ToString();
                        employ.last_name = o["lastName"].ToString();
                        employ.device_user_id = o["deviceUserId"].ToString();
                        employ.identification = o["identification"].ToString();
                        employ.password = o["password"].ToString();
                        employ.verify_permissions = ComunicationProtocol.FuncUtils.parse(o["password_type"].ToString());
                        employ.processed = "T";
                        if (o.ContainsKey("verify_permissions"))
                        {
                            employ.verify_permissions = ComunicationProtocol.FuncUtils.parse(o["verify_permissions"].ToString());
                        }
                        int id = Model.MainDbModel.databaseManager.SaveEmploy(employ);
                        FalconFacade.Instance.log("el id nuevo es " + id.ToString() + " name=" + employ.name + " verify_permissions=" + employ.verify_permissions.ToString(), logger);

                        if (FalconFacade.Instance.isVoiceEnabled(employ))
                        {
                            string strSession = await FalconFacade.Instance.startSessionAsync();
                            if (strSession == null || strSession.Length == 0)
                            {
                                Msg.Send(this, GetString(Resource.String.VoiceSessionError), ToastLength.Long, logger);
                                return;
                            }
                            Msg.Send(this, GetString(Resource.String.CheckingRegisteredUser), ToastLength.Long, logger);
                            JObject jobjTrained = await FalconFacade.Instance.isTrainedAsync(employ);
                            if (jobjTrained == null)
                            {
                                Msg.Send(this, GetString(Resource.String.CheckInternetConn), ToastLength.Long, logger);
                                return;
                            }
                            else if (jobjTrained["status"].ToString() == "SUCCESS")
                            {
                                if (jobjTrained.Value<Boolean>("trained") == true)
                                {
                                    Msg.Send(this, "Usted ya se encuentra enrolado", ToastLength.Long, logger);
                                    Android.Content.Intent intentM = new Android.Content.Intent(this, typeof(MainActivity));
                                    StartActivity(intentM);
                                }
                                else
                                {
                                    Msg.Send(this, "Debemos enrolarte. Graba el mensaje y sigue las instrucciones", ToastLength.Long, logger);
                                    Android.Content.Intent intentE = new Android.Content.Intent(this, typeof(EmployActivity));
                                    intentE.PutExtra("EmployID", id);
                                    intentE.PutExtra("Operation", Model.EConstants.OP_ENROLL);
                                    StartActivity(intentE);
                                }
                                
                            }
                        }
                        else
                        {
                            Android.Content.Intent intentM = new Android.Content.Intent(this, typeof(MainActivity));
                            StartActivity(intentM);
                        }



                    }
                    else
                    {
                        tvEnterNumber.Text = GetString(Resource.String.Enter_code);
                        Msg.Send(this, o["result"].ToString(), ToastLength.Long, logger);
                    }
                }
            };
        }

        private async Task searchFalconEmployee(Button btnCheck, Button btnCode, EditText number, EditText etCode, TextView tvEnterNumber)
        {
            if (Model.MainDbModel.databaseManager.GetFirstDevice() == null)
            {
                Msg.Send(this, "Por favor Configurar el Dispositivo", ToastLength.Long, logger);
                return;
            }
            JObject o = null;
            // The fixed test entries below (123, 321 and 111) are built into debug builds only.
#if DEBUG
            if (number.Text == "123")
            {
                // Se Cracion Valores Constantes
                employ.code = "X3QJO";
                employ.name = "Tester";
                employ.device_user_id = "1000000001";
                employ.identification = "1000000001";
                int id = Model.MainDbModel.databaseManager.SaveEmploy(employ);
                await FalconFacade.Instance.startSessionAsync();
                FalconFacade.Instance.disenroll(employ.identification);
                await FalconFacade.Instance.endSessionAsync();
                Android.Content.Intent intentE = new Android.Content.Intent(this, typeof(EmployActivity));
                intentE.PutExtra("EmployID", id);
                intentE.PutExtra("Operation", Model.EConstants.OP_ENROLL);
                StartActivity(intentE);
            }
            else if (number.Text == "321")
            {
                // Se Guardan Valores constantes
                employ.code = "X3QJO";
                employ.name = "Tester" + DateTime.Now.ToString();
                employ.device_user_id = "1000000001";
                employ.identification = "1000000001";
                Model.MainDbModel.databaseManager.SaveEmploy(employ);

                Android.Content.Intent intentM = new Android.Content.Intent(this, typeof(MainActivity));
                StartActivity(intentM);
            }
            else if (number.Text == "111")
            {
                FalconFacade.Instance.DeleteDatabase();
                Android.Content.Intent intentM = new Android.Content.Intent(this, typeof(MainActivity));
                StartActivity(intentM);
            }
            else
#endif
            if (number.Text == "555")
            {
                tvEnterNumber.Text = GetString(Resource.String.Enter_code);
                btnCheck.Visibility = ViewStates.Gone;
                number.Visibility = ViewStates.Gone;
                btnCode.Visibility = ViewStates.Visible;
                etCode.Visibility = ViewStates.Visible;
                btnCheck.NextFocusForwardId = Resource.Id.etCode;
                btnCheck.RequestFocus(FocusSearchDirection.Forward);
                InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(number.WindowToken, HideSoftInputFlags.None);
            }
            else
            {
                if (!EmployApp.Current.checkNetwork())
                {
                    Msg.Send(this, GetString(Resource.String.NoNetwork), ToastLength.Long, logger);
                    return;
                }

                Msg.Send(this, GetString(Resource.String.VerifyingNumber), ToastLength.Long, logger);

                o = await FalconFacade.Instance.registerEmployAsync(number.Text);
                if (o == null)
                {
                    Msg.Send(this, GetString(Resource.String.CheckInternetConn), ToastLength.Long, logger);
                    return;
                }
                else if (o["result"].ToString() == "OK")
                {
                    Msg.Send(this, GetString(Resource.String.UserVerified), ToastLength.Long, logger);
                    tvEnterNumber.Text = GetString(Resource.String.Enter_code);
                    btnCheck.Visibility = ViewStates.Gone;
                    btnCheck.NextFocusForwardId = Resource.Id.etCode;
                    number.Visibility = ViewStates.Gone;
                    btnCode.Visibility = ViewStates.Visible;
                    etCode.Visibility = ViewStates.Visible;
                    InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(number.WindowToken, HideSoftInputFlags.None);
                    employ.CellPhone = number.Text;
                }
                else
                {
                    Msg.Send(this, GetString(Resource.String.DeviceNoFound), ToastLength.Long, logger);
                }
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            Msg.Clear();
        }

    }
}
