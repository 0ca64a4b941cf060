/*
 * Shows one employee's attendance screen, using the id passed in the launching intent, and either
 * records an attendance mark or enrols a voice print. Up to three methods are offered: a voice
 * recording, a typed password, and the device fingerprint or credential prompt. checkPrivileges
 * decides which are visible from the employee's permission bits, the GPS state and whether a mark
 * has already succeeded. Recordings go from the recorder's AudioInputReceived event to
 * sendAudioFile, which calls the facade's enrol or verify service and branches on the JSON
 * outcome, while the password and fingerprint paths call the facade's save-and-send methods
 * directly. Results come back through ProcessResponse, which updates the result area, can set
 * isAttSuccess and then runs checkPrivileges again. The recorder is rebuilt in every OnStart and
 * detached in OnStop, and the GPS/camera device follows the lifecycle and location callbacks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Text;
using Android.Media;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Android.OS;
using Android.Locations;
using Plugin.AudioRecorder;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using NLog;
using Model;
using FalconApplication;
using ComunicationProtocol;
using static ComunicationProtocol.Command;

namespace FalconAndroid
{
    [Activity(Label = "@string/employee", Theme = "@style/AppTheme")]
    public class EmployActivity : AppCompatActivity, ILocationListener, IGPSCameraCallBack, IFFCallBack
    {
        /// <summary>
        /// Created anew in each OnStart and detached in OnStop. Its AudioInputReceived event is
        /// what leads to sendAudioFile.
        /// </summary>
        private AudioRecorderService recorder;
        private Android.Widget.ImageButton btnRecord;
        private TextView phrase;
        private Android.Widget.TextView responseTextView;
        private Android.Widget.Button fingerButton;
        private Android.Widget.Button passwordButton;
        private Android.Widget.Button voiceButton;
        private Android.Widget.TextView passwordTextView;
        private Android.Widget.LinearLayout layoutVoice;
        private Android.Widget.LinearLayout layoutPassword;
        private Android.Widget.ImageView responseImageView;
        private Android.Widget.ImageView locationImageView;
        /// <summary>
        /// Intent extra that defaults to 0. The fingerprint button can appear only when it is 1 and
        /// the facade's cellphone authentication setting is on.
        /// </summary>
        private int personalCellPhone;
        /// <summary>
        /// Intent extra "EmployID", 0 when absent. It is only used to load the employee record in
        /// OnCreate.
        /// </summary>
        private int employId;
        /// <summary>
        /// Compared against EConstants.OP_VERIFY and OP_ENROLL. It can switch from verify to enrol
        /// while the screen is open, in checkEnroll or on a "BVP Not found" verify reply, so the
        /// next recording enrols instead.
        /// </summary>
        private string operation = "";
        /// <summary>
        /// Null when the database lookup fails. OnCreate then stops before wiring events, and
        /// OnResume returns early.
        /// </summary>
        Model.Person employ;

        /// <summary>
        /// Started in initComponents with this activity as context and callback target. It is
        /// passed into every facade save call and stepped through OnResume, OnStop and the location
        /// provider callbacks.
        /// </summary>
        GPSCameraDevice gpsCamera = new GPSCameraDevice();
        /// <summary>
        /// Plays the camera shutter sound on CREATION_ATT. Any previous player is released before a
        /// new one is created.
        /// </summary>
        private Android.Media.MediaPlayer _player;

        static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so it is shared by every instance of this activity. It guards only the
        /// isVerifyingPassword check-and-set.
        /// </summary>
        readonly static object locker = new object();

        /// <summary>
        /// Set while a password check is pending and left set after a successful one, so later key
        /// presses are ignored. Only a failed check clears it.
        /// </summary>
        private bool isVerifyingPassword = false;
        /// <summary>
        /// Set by ProcessResponse on SAVED_ATT or SUCCESS_ATT and never cleared here. Once true,
        /// checkPrivileges hides every method and Back opens MainActivity.
        /// </summary>
        private bool isAttSuccess = false;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                // The fingerprint plugin needs an activity to host its prompt. The resolver hands
                // it this instance.
                CrossFingerprint.SetCurrentActivityResolver(() => this);

                // Android requires window features to be requested before SetContentView installs
                // the layout.
                RequestWindowFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.activity_employ);

                // Views are looked up before the employee check, so the view fields are filled
                // even when the method returns early below.
                FindComponents();
                employId = this.Intent.GetIntExtra("EmployID", 0);
                operation = this.Intent.GetStringExtra("Operation");
                personalCellPhone = this.Intent.GetIntExtra("PersonalCellPhone", 0);

                FalconFacade.Instance.log("TAsk id = " + employId,logger);

                FalconFacade.Instance.log("operation= " + operation,logger);

                // With no record, the early return leaves the layout visible but with no click or
                // key handlers attached.
                employ = MainDbModel.databaseManager.GetEmploy(employId);

                if (employ == null)
                {
                    FalconFacade.Instance.logError("NOT FOUND employId=" + employId,logger);
                    return;
                }

                initComponents();
                createEvents();

                // Awaited only after the screen is set up, because OnStart and OnResume run as
                // soon as this method first waits.
                await CrossFingerprint.Current.GetAvailabilityAsync();

            }catch(Exception e)
            {
                FalconFacade.Instance.CloudLogError(e);
                FalconFacade.Instance.logError(e.Message,logger);
            }
            
        }

        /// <summary>
        /// passwordTextView is fetched as an EditText but kept in a TextView field; only its Text,
        /// input type and KeyPress are used. The record button and phrase start visible, and the
        /// location callbacks hide or show them later.
        /// </summary>
        private void FindComponents()
        {
            btnRecord = FindViewById<Android.Widget.ImageButton>(Resource.Id.buttonRecord);
            responseImageView = FindViewById<Android.Widget.ImageView>(Resource.Id.responseImageView);
            locationImageView = FindViewById<Android.Widget.ImageView>(Resource.Id.locationImageView);
            responseTextView = FindViewById<Android.Widget.TextView>(Resource.Id.responseTv);
            passwordTextView = FindViewById<Android.Widget.EditText>(Resource.Id.passwordText);
            layoutVoice = FindViewById<Android.Widget.LinearLayout>(Resource.Id.layout_voice);
            layoutPassword = FindViewById<Android.Widget.LinearLayout>(Resource.Id.layout_password);
            fingerButton = FindViewById<Android.Widget.Button>(Resource.Id.fingerbutton);
            passwordButton = FindViewById<Android.Widget.Button>(Resource.Id.passwordbutton);
            voiceButton = FindViewById<Android.Widget.Button>(Resource.Id.voicebutton);

            phrase = FindViewById<TextView>(Resource.Id.phrase);
            phrase.Visibility = ViewStates.Visible;
            btnRecord.Visibility = ViewStates.Visible;
        }

        private void initComponents()
        {
            // Fills the header with the employee's name and identification and starts the
            // GPS/camera device. checkEnroll is async void and not awaited, so checkPrivileges
            // runs before its network reply arrives.
            FalconFacade.Instance.CloudLogEvent("EmployActivity", new Dictionary<string, string> { { "Operation", operation } });

            gpsCamera.OnCreate(this, this, this);

            TextView idTv = FindViewById<TextView>(Resource.Id.idPerson);
            TextView employTv = FindViewById<TextView>(Resource.Id.employName);
            employTv.Text = employ.name + " " + employ.last_name;
            idTv.Text = employ.identification;

            if (operation.Equals(EConstants.OP_VERIFY))
            {
                checkEnroll(employ);
            }
            checkPrivileges();

            // If both ALPHANUMERIC and NUMERIC bits are set, both branches run and the numeric
            // input type wins because it is applied last.
            if ((employ.verify_permissions & Person.ALPHANUMERIC) > 0)
            {
                passwordTextView.SetRawInputType(InputTypes.ClassText);
            }
            if ((employ.verify_permissions & Person.NUMERIC) > 0)
            {
                passwordTextView.SetRawInputType(InputTypes.ClassNumber);
            }
        }

        private void createEvents()
        {
           

            // Runs a full verification on every key release except Back, not only on Enter, so
            // each typed character sends the current partial text. Handled stays false so the
            // EditText still inserts the character.
            passwordTextView.KeyPress += async (object s, View.KeyEventArgs e) =>
            {
                e.Handled = false;
                if (e.Event.Action == KeyEventActions.Up &&
                    e.KeyCode != Keycode.Back)
                {                   
                    // A lock cannot be held across an await, so the flag is claimed in one locked
                    // block and the result handled in a second. Presses arriving while a check is
                    // pending return here.
                    lock (locker)
                    {
                        if (isVerifyingPassword)
                        {
                            FalconFacade.Instance.log("isVerifyingPassword", logger);
                            return;
                        }
                        isVerifyingPassword = true;
                    }                   

                    // On success all methods are hidden and the field is cleared.
                    // isVerifyingPassword stays true, so typing afterwards sends nothing.
                    var res = await FalconFacade.Instance.VerifySaveAndSendAsync(employ, passwordTextView.Text,this,gpsCamera);

                    lock (locker)
                    {
                        if (res)
                        {
                            fingerButton.Visibility = ViewStates.Gone;
                            layoutPassword.Visibility = ViewStates.Gone;
                            layoutVoice.Visibility = ViewStates.Gone;
                            passwordTextView.Text = "";
                        }
                        else
                        {
                            // Failures on ordinary characters are silent; the toast appears only
                            // when the released key is Enter.
                            if (e.KeyCode == Keycode.Enter && e.Event.Action == KeyEventActions.Up)
                            {
                                FalconApplication.Msg.Send(this, "Password Incorrecto", ToastLength.Long, logger);
                            }
                            isVerifyingPassword = false;
                        }
                    }                    
                }
                
            };

            // Toggles the password layout; the checkPrivileges call below then reapplies the
            // permission rules.
            voiceButton.Click += delegate 
            {
                FalconFacade.Instance.log("voiceButton.Click", logger);
                if (layoutPassword.Visibility == ViewStates.Gone)
                {
                    layoutPassword.Visibility = ViewStates.Visible;
                }
                else
                {
                    layoutPassword.Visibility = ViewStates.Gone;
                }
                // checkPrivileges runs synchronously up to its first await and sets both layouts
                // from the GPS and permission rules, which replaces the toggle made just above.
                checkPrivileges();
            };

            passwordButton.Click += delegate
            {
                FalconFacade.Instance.log("passwordButton.Click", logger);
                if (layoutVoice.Visibility == ViewStates.Gone)
                {
                    layoutVoice.Visibility = ViewStates.Visible;
                }
                else
                {
                    layoutVoice.Visibility = ViewStates.Gone;
                }
                // As with the voice button, this call replaces the toggle above with the
                // visibility the GPS and permission rules give.
                checkPrivileges();
            };

            fingerButton.Click += async delegate
            {
                FalconFacade.Instance.log("fingerButton.Click", logger);
                // The prompt's outcome is handled in SetResultAsync. Exceptions are caught inside
                // AuthenticateAsync.
                await this.AuthenticateAsync("Marcación por Autenticación");
            };

            // One button both starts and stops, chosen by recorder.IsRecording. Because the
            // recorder also stops on silence, a recording can end without this handler's stop
            // branch.
            btnRecord.Click += async delegate
            {
                FalconFacade.Instance.log("btnRecord.Click", logger);

                try
                {
                    if (!recorder.IsRecording)
                    {
                        //Start recording
                        if (!EmployApp.Current.checkNetwork())
                        {
                            FalconApplication.Msg.Send(this, GetString(Resource.String.check_network), ToastLength.Long, logger);
                            return;
                        }

                        await FalconFacade.Instance.startSessionAsync();

                        responseTextView.Text = "";
                        responseImageView.SetImageResource(Resource.Drawable.icsdlogo);
                        btnRecord.SetImageResource(Resource.Drawable.stop);

                        // StartRecording returns a task whose result is another task. The double
                        // await keeps this handler pending until recording ends, while the audio
                        // itself arrives through AudioInputReceived.
                        await await recorder.StartRecording();
                    }
                    else
                    {
                        //Stop recording 
                        ChangeButtonImage(btnRecord);

                        responseTextView.Visibility = ViewStates.Visible;
                        responseImageView.Visibility = ViewStates.Visible;

                        // Passing true lets the recording be processed, unlike OnStop, which
                        // passes false when leaving the screen.
                        await recorder.StopRecording(true);
                    }
                }
                catch (Exception e)
                {
                    FalconFacade.Instance.CloudLogError(e);
                    FalconFacade.Instance.logError(e.Message, logger);
                }
            };
        }

        /// <summary>
        /// Only reason is passed by the caller, so cancel, fallback and tooFast stay null and the
        /// plugin's defaults apply. Any exception from the prompt or the save that follows is
        /// logged locally and to the cloud.
        /// </summary>
        async Task AuthenticateAsync(string reason, string cancel = null, string fallback = null, string tooFast = null)
        {
            try
            {
                // Fixed to true, so the token source below always has a 10-second timeout and
                // device credentials are accepted as well as a fingerprint.
                var allowAlternativeAuthentication = true;

                var cts = allowAlternativeAuthentication
                    ? new CancellationTokenSource(TimeSpan.FromSeconds(10))
                    : new CancellationTokenSource();

                var conf = new AuthenticationRequestConfiguration("Falcon Cloud", reason)
                {
                    CancelTitle = cancel,
                    FallbackTitle = fallback,
                    AllowAlternativeAuthentication = allowAlternativeAuthentication
                };

                conf.HelpTexts.MovedTooFast = tooFast;

                var result = await CrossFingerprint.Current.AuthenticateAsync(conf, cts.Token);

                await this.SetResultAsync(result);
            }
            catch (Exception e)
            {
                FalconFacade.Instance.CloudLogError(e);
                FalconFacade.Instance.logError(e.Message, logger);
            }
        }

        /// <summary>
        /// On success every method is hidden before SaveAndSendAtt runs, so a second mark cannot be
        /// started while the save is pending. The activity is passed as the callback for the save's
        /// results.
        /// </summary>
        async Task SetResultAsync(FingerprintAuthenticationResult result)
        {            
            if (result.Authenticated)
            {               
                fingerButton.Visibility = ViewStates.Gone;

                layoutPassword.Visibility = ViewStates.Gone;
                layoutVoice.Visibility = ViewStates.Gone;

                await FalconFacade.Instance.SaveAndSendAtt(employ, Attendance.FINGERPRINT, this,gpsCamera);
            }
            else
            {
                // Used only for statuses without their own message, giving text such as "Status:
                // ErrorMessage".
                var msg = string.Format("{0}: {1}", result.Status, result.ErrorMessage);

                if (result.Status == FingerprintAuthenticationResultStatus.NotAvailable)
                {
                    FalconApplication.Msg.Send(this, "Configura Tu Huella", ToastLength.Long, logger);
                }
                else if (result.Status == FingerprintAuthenticationResultStatus.Denied || 
                         result.Status == FingerprintAuthenticationResultStatus.Failed)
                {
                    FalconApplication.Msg.Send(this, "Usuario No reconocido", ToastLength.Long, logger);
                }
                else if (result.Status == FingerprintAuthenticationResultStatus.TooManyAttempts)
                {
                    FalconApplication.Msg.Send(this, "Demasiados Intentos", ToastLength.Long, logger);
                }
                else
                {
                    FalconApplication.Msg.Send(this, msg, ToastLength.Long, logger);
                }

                
                // The fingerprint button is hidden after a failure too, so it comes back only when
                // checkPrivileges shows it again.
                fingerButton.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// async void, so callers get only the synchronous part up to the first await. The rules
        /// apply in order: after a successful mark all methods are hidden; a fake GPS reading hides
        /// all and shows attError4; otherwise voice follows isVoiceEnabled and password follows the
        /// NUMERIC or ALPHANUMERIC bits. The fingerprint button needs four things:
        /// personalCellPhone equal to 1, cellphone auth enabled, no recorded known exception for
        /// DeviceCredentialHandlerActivity, and an available authenticator.
        /// </summary>
        private async void checkPrivileges()
        {
            if (isAttSuccess)
            {
                fingerButton.Visibility = ViewStates.Gone;
                layoutPassword.Visibility = ViewStates.Gone;
                layoutVoice.Visibility = ViewStates.Gone;
                return;
            }

            string msg;
            if (gpsCamera.IsFakeGPS(out msg))
            {
                FalconFacade.Instance.CloudLogEvent("FAKE_GPS", new Dictionary<string, string> { { "Reason", msg } });
                FalconFacade.Instance.log("FAKE_GPS:" + msg, logger);

                fingerButton.Visibility = ViewStates.Gone;
                layoutPassword.Visibility = ViewStates.Gone;
                layoutVoice.Visibility = ViewStates.Gone;

                responseTextView.Text = GetString(Resource.String.attError4);
                return;
            }

            if (!FalconFacade.Instance.isVoiceEnabled(employ))
            {
                FalconFacade.Instance.log("checkPrivileges No VOICE verify_permissions=" + employ.verify_permissions, logger);
                layoutVoice.Visibility = ViewStates.Gone;
            }
            else
            {
                layoutVoice.Visibility = ViewStates.Visible;
            }

            // Example: verify_permissions with neither bit set, such as 0, hides the password
            // layout; with only NUMERIC set it stays visible.
            if ((employ.verify_permissions & Person.NUMERIC) == 0 && (employ.verify_permissions & Person.ALPHANUMERIC) == 0)
            {
                FalconFacade.Instance.log("checkPrivileges No Password verify_permissions=" + employ.verify_permissions,logger);
                layoutPassword.Visibility = ViewStates.Gone;
            }
            else
            {
                layoutPassword.Visibility = ViewStates.Visible;
            }

            // Hidden before the awaited check, so it becomes visible only when every condition
            // below passes.
            fingerButton.Visibility = ViewStates.Gone;

            if (personalCellPhone == 1 && FalconFacade.Instance.isAuthCellphoneEnabled())
            {
                if (!FalconFacade.Instance.isKnownException("DeviceCredentialHandlerActivity"))
                {
                    // The true argument counts alternative authentication as available, which
                    // matches the AllowAlternativeAuthentication setting in AuthenticateAsync.
                    if (await CrossFingerprint.Current.IsAvailableAsync(true))
                    {
                        // A mark may have succeeded while the check was awaited.
                        if (isAttSuccess)
                        {
                            return;
                        }
                        FalconFacade.Instance.CloudLogEvent("FingerEnabled", null);
                        fingerButton.Visibility = ViewStates.Visible;
                        FalconFacade.Instance.log("checkPrivileges Finger Button Shown verify_permissions=" + employ.verify_permissions, logger);
                    }
                    else
                    {
                        FalconFacade.Instance.CloudLogEvent("FingerNotAvailable", null);
                        FalconFacade.Instance.log("FingerNotAvailable" , logger);
                    }
                }
                else
                {
                    FalconFacade.Instance.CloudLogEvent("KnownFingerException", null);
                    FalconFacade.Instance.log("KnownFingerException", logger);
                }
            }
        }

        /// <summary>
        /// Views are touched only on the UI thread, so the work is posted there. The audioFile
        /// argument is only logged; sendAudioFile reads the path from the recorder again.
        /// </summary>
        private void Recorder_AudioInputReceived(object sender, string audioFile)
        {
            this.RunOnUiThread(() =>
            {
                FalconFacade.Instance.log("Recorder_AudioInputReceived  = " + audioFile,logger);

                ChangeButtonImage(btnRecord);

                sendAudioFile(employ, audioFile);
            });
        }

        /// <summary>
        /// Sends the last recording to enrol or verify, depending on operation. A null or empty
        /// file path stops with a re-record toast before any network call.
        /// </summary>
        private async void sendAudioFile(Person employ,string audioFile)
        {
            string wavPath = recorder.GetAudioFilePath();

            if (wavPath == null || wavPath.Equals(""))
            {
                FalconApplication.Msg.Send(this, "No hay audio, vuelva a grabar por favor", ToastLength.Long, logger);
                return;
            }

            // The enrol branch always returns at its end, so one recording is never both enrolled
            // and verified.
            if (operation == EConstants.OP_ENROLL)
            {
                FalconFacade.Instance.log("Enroll Identificacion  = " + employ.identification + " wavPath=" + wavPath, logger);

                JObject enrollResponse = await FalconFacade.Instance.enrollAsync(wavPath, employ.identification);

                FalconFacade.Instance.log("Respuesta enroll" + enrollResponse.ToString(), logger);

                // SUCCESS with outcome NOT_READY means more audio is needed. Any other outcome
                // asks the service whether the voice print is now trained, and only a trained
                // reply returns to MainActivity.
                if (enrollResponse["status"].ToString() == "SUCCESS")
                {
                    switch (enrollResponse["outcome"].ToString())
                    {
                        case "NOT_READY":
                            FalconApplication.Msg.Send(this, "Vuelva a grabar por favor", ToastLength.Long, logger);
                            break;
                        default:
                            JObject jobjTrained = await FalconFacade.Instance.isTrainedAsync(employ);

                            if (jobjTrained == null)
                            {
                                FalconApplication.Msg.Send(this, GetString(Resource.String.check_enroll_fail), ToastLength.Long, logger);
                                return;
                            }

                            if (jobjTrained["status"].ToString().Equals("SUCCESS"))
                            {
                                if (jobjTrained.Value<bool>("trained"))
                                {
                                    FalconApplication.Msg.Send(this, "Enrolamiento satisfactorio", ToastLength.Long, logger);
                                    StartActivity(typeof(MainActivity));
                                }
                                else
                                {
                                    FalconApplication.Msg.Send(this, "Vuelva a grabar por favor", ToastLength.Long, logger);
                                }
                            }
                            break;
                    }                        
                }
                else if (enrollResponse["status"].ToString() == Command.FAIL)
                {
                    switch (enrollResponse["outcome"].ToString())
                    {
                        case "NO_VOICE_DATA":
                            FalconApplication.Msg.Send(this, "No hay audio, vuelva a grabar por favor", ToastLength.Long, logger);
                            break;
                        default:
                            if (enrollResponse["bvpValidationOutcome"].ToString().Equals("ERROR"))
                            {
                                FalconApplication.Msg.Send(this, "La calidad del audio es muy bajo, intenta nuevamente por favor", ToastLength.Long, logger);
                            }
                            else
                            {
                                FalconApplication.Msg.Send(this, "Por favor intenta nuevamente", ToastLength.Long, logger);
                            }
                            break;
                    }
                }

                return;
            }

            // A null reply shows verify_not_working. ACCEPTED hides all methods and saves a VOICE
            // mark, NEW_ATTEMPT_REQUIRED asks to retry in a quieter place, and any other outcome
            // is treated as a rejection.
            if (operation == EConstants.OP_VERIFY)
            {
                JObject verifyResponse = await FalconFacade.Instance.verifyAsync(wavPath, employ.identification);

                if (verifyResponse == null)
                {
                    FalconApplication.Msg.Send(this, GetString(Resource.String.verify_not_working), ToastLength.Long, logger);
                    return;
                }

                FalconFacade.Instance.log("Respuesta verify" + verifyResponse.ToString() + " wavPath=" + wavPath ,logger);

                switch (verifyResponse["outcome"].ToString())
                {
                    case "ACCEPTED":                                               
                        fingerButton.Visibility = ViewStates.Gone;
                        layoutPassword.Visibility = ViewStates.Gone;
                        layoutVoice.Visibility = ViewStates.Gone;
                        await FalconFacade.Instance.SaveAndSendAtt(employ, Attendance.VOICE, this, gpsCamera);
                        break;
                    case "NEW_ATTEMPT_REQUIRED":
                        responseTextView.Text = "Intente nuevamente";
                        responseImageView.SetImageResource(Resource.Drawable.icsdlogo);
                        FalconApplication.Msg.Send(this, "Intente nuevamente por favor en un lugar con menos ruido", ToastLength.Long, logger);
                        break;
                    default:
                        if(verifyResponse["errorMsg"].ToString() == "BVP Not found")
                        {
                            // Switching operation sends the next recording down the enrol branch
                            // above without leaving the screen.
                            operation = EConstants.OP_ENROLL;
                            responseTextView.Text = "Enrolar Nuevamente";
                            responseImageView.SetImageResource(Resource.Drawable.red_dot);
                            FalconApplication.Msg.Send(this, "Se requiere volver a enrolar", ToastLength.Long, logger);
                            return;
                        }
                        responseTextView.Text = GetString(Resource.String.attError1);
                        responseImageView.SetImageResource(Resource.Drawable.red_dot);
                        FalconApplication.Msg.Send(this, GetString(Resource.String.attError2), ToastLength.Long, logger);
                        break;
                }
            }
        }

        /// <summary>
        /// result selects the action, and code is read only for SHOW_MESSAGE. Only SAVED_ATT and
        /// SUCCESS_ATT set isAttSuccess, so after ATT_FAILED or ATT_PHOTO_REQUIRED the closing
        /// checkPrivileges can show the methods again for another try. Exceptions are logged rather
        /// than thrown back to the caller.
        /// </summary>
        public void ProcessResponse(int result, string message, int code)
        {
            FalconFacade.Instance.log("ProcessResponse result=" + result.ToString() + " message=" + message + " code=" + code, logger);

            try
            {
                switch (result)
                {
                    case IFFCallBack.SAVED_ATT:
                        ShowResult("Marcacion Guardada", Resource.Drawable.connection, GetString(Resource.String.att_saved));
                        // Besides showing the saved result, this case starts the attendance sync
                        // service.
                        AndroidCommon.StartAttSyncService(this);
                        isAttSuccess = true;
                        FalconFacade.Instance.log("SAVED_ATT", logger);
                        break;
                    case IFFCallBack.SUCCESS_ATT:
                        ShowResult(GetString(Resource.String.send_att_ok), Resource.Drawable.connection, GetString(Resource.String.send_att_ok));
                        isAttSuccess = true;
                        FalconFacade.Instance.log("SUCCESS_ATT", logger);
                        break;
                    case IFFCallBack.ATT_FAILED:
                        ShowResult(message, Resource.Drawable.red_dot, "Marcacion Fallida");
                        FalconFacade.Instance.log("ATT_FAILED", logger);
                        break;
                    case IFFCallBack.ATT_PHOTO_REQUIRED:
                        ShowResult(GetString(Resource.String.attPhotoRequired), Resource.Drawable.red_dot, GetString(Resource.String.att_saved));
                        FalconFacade.Instance.log("ATT_PHOTO_REQUIRED", logger);
                        break;
                    case IFFCallBack.ATT_FAKE_GPS:
                        // Hides every method, but the checkPrivileges call below then decides the
                        // final visibility from gpsCamera's own fake-GPS check.
                        fingerButton.Visibility = ViewStates.Gone;
                        layoutPassword.Visibility = ViewStates.Gone;
                        layoutVoice.Visibility = ViewStates.Gone;
                        FalconFacade.Instance.log("ATT_FAKE_GPS", logger);
                        break;
                    case IFFCallBack.CANNOT_GET_LOCATION:
                        FalconApplication.Msg.Send(this, GetString(Resource.String.cannot_get_location), ToastLength.Long, logger);
                        locationImageView.SetImageResource(Resource.Drawable.red_dot);
                        FalconFacade.Instance.log("CANNOT_GET_LOCATION", logger);
                        break;
                    case IFFCallBack.CREATION_ATT:
                        // Appends the message as a new line rather than replacing earlier results.
                        // The previous player is released before a new one is created, so shutter
                        // sounds do not pile up.
                        responseTextView.Text = responseTextView.Text + "\n" + message;
                        _player?.Release();
                        _player = MediaPlayer.Create(this, Resource.Raw.camerashoot);
                        _player.Start();
                        FalconFacade.Instance.log("CREATION_ATT", logger);
                        break;
                    case IFFCallBack.SHOW_MESSAGE:
                        if (code == IFFCallBack.ATT_PHOTO_REQUIRED)
                        {
                            FalconApplication.Msg.Send(this, GetString(Resource.String.attPhotoRequired), ToastLength.Long, logger);
                            FalconFacade.Instance.log("ATT_PHOTO_REQUIRED", logger);
                        }
                        break;
                }

                // checkPrivileges runs after every result, so method visibility follows the new
                // isAttSuccess and GPS state.
                checkPrivileges();
            }catch(Exception e)
            {
                FalconFacade.Instance.CloudLogError(e);
                FalconFacade.Instance.logError(e.Message,logger);
            }
                      
        }

        /// <summary>
        /// Appends attType as a new line in the result text, sets the image from the drawable id in
        /// ok and toasts msg. It hides the password and voice layouts but leaves the fingerprint
        /// button alone.
        /// </summary>
        private void ShowResult(string attType,int ok,string msg)
        {

            responseTextView.Text = responseTextView.Text + "\n" + attType;
            responseImageView.SetImageResource(ok);
            FalconApplication.Msg.Send(this, msg, ToastLength.Long, logger);
            layoutPassword.Visibility = ViewStates.Gone;
            layoutVoice.Visibility = ViewStates.Gone;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Xamarin.Essentials completes its pending permission requests only when results are
            // forwarded here.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// This runs without being awaited. The operation may switch to enrolment after
        /// checkPrivileges has already run.
        /// </summary>
        private async void checkEnroll(Person employ)
        {
            // Checks training only when voice is enabled. A null reply shows check_enroll_fail. A
            // SUCCESS reply with trained false switches operation to enrolment; any other status
            // leaves operation unchanged.
            if (FalconFacade.Instance.isVoiceEnabled(employ))
            {
                JObject jobjTrained = await FalconFacade.Instance.isTrainedAsync(employ);

                if (jobjTrained == null)
                {
                    FalconApplication.Msg.Send(this, GetString(Resource.String.check_enroll_fail), ToastLength.Long, logger);
                    return;
                }

                if (jobjTrained["status"].ToString() == "SUCCESS")
                {
                    if (!jobjTrained.Value<bool>("trained"))
                    {
                        FalconApplication.Msg.Send(this, "No te encuentras enrolado. Para enrolarte graba el mensaje y sigue las instrucciones", ToastLength.Long, logger);
                        operation = EConstants.OP_ENROLL;
                    }
                }
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // A fresh recorder on each start at 8000 Hz. It stops itself on silence and never on a
            // timeout.
            recorder = new AudioRecorderService
            {
                StopRecordingOnSilence = true,
                StopRecordingAfterTimeout = false,
                PreferredSampleRate = 8000
            };

            recorder.AudioInputReceived += Recorder_AudioInputReceived;
        }

        protected override async void OnResume()
        {
            base.OnResume();
            // Without an employee record OnCreate stopped early, so there is nothing to check or
            // start.
            if (employ == null)
            {
                return;
            }
            // Runs before the network check, so method visibility is refreshed even when the
            // session cannot start.
            checkPrivileges();

            responseTextView.Text = "";
            responseImageView.SetImageResource(Resource.Drawable.icsdlogo);

            // An empty or null operation opens MainActivity, but the rest of this method still
            // runs.
            if (operation =="" || operation == null)
            {
                StartActivity(typeof(MainActivity));
            }

            // A facade session is started only when there is a network and voice is enabled; the
            // record button starts its own session again before each recording.
            if (!EmployApp.Current.checkNetwork())
            {
                FalconApplication.Msg.Send(this, GetString(Resource.String.check_network), ToastLength.Long, logger);
            }else if(employ!=null && FalconFacade.Instance.isVoiceEnabled(employ))
            {
                await FalconFacade.Instance.startSessionAsync();
            }

            gpsCamera.OnResume();
            
            // Always ends with one toast telling whether voice marking is available.
            if (!FalconFacade.Instance.isVoiceEnabled(employ))
            {
                FalconApplication.Msg.Send(this, GetString(Resource.String.no_voice_message), ToastLength.Long, logger);
            }
            else
            {
                FalconApplication.Msg.Send(this, GetString(Resource.String.voice_message), ToastLength.Long, logger);
            }
            
        }        

        protected override void OnStop()
        {
            base.OnStop();
            // Ends the facade session and stops the GPS/camera device. The handler is detached
            // before stopping, so a recording cut off here never reaches sendAudioFile through
            // this handler.
            FalconFacade.Instance.endSession();            
            gpsCamera.OnStop();
            // OnStart builds a new recorder, so this one is stopped and let go.
            recorder.AudioInputReceived -= Recorder_AudioInputReceived;
            if (recorder.IsRecording)
            {
                // false stops without the processing the record button asks for, and the returned
                // task is discarded.
                _ = recorder.StopRecording(false);
            }
            // Clears pending messages so toasts from this screen do not carry over to the next
            // one.
            FalconApplication.Msg.Clear();
        }

        public override void OnBackPressed()
        {
            FalconFacade.Instance.log("EmployActivity OnBackPressed isAttSuccess=" + isAttSuccess,logger);
            // After a successful mark, Back opens MainActivity instead of using the default back
            // handling.
            if (isAttSuccess)
            {
                StartActivity(typeof(MainActivity));
                return;
            }

            base.OnBackPressed();
        }

        /// <summary>
        /// Does nothing; this screen reacts to location through GPSCallBack and the provider
        /// callbacks below.
        /// </summary>
        public void OnLocationChanged(Location location)
        {
        }

        /// <summary>
        /// false hides every method and turns the location icon red. true reapplies checkPrivileges
        /// and shows the connected icon.
        /// </summary>
        public void GPSCallBack(bool success)
        {
            FalconFacade.Instance.log("GPSCallBack:"+ success,logger);
            if (success == false)
            {
                fingerButton.Visibility = ViewStates.Gone;
                layoutPassword.Visibility = ViewStates.Gone;
                layoutVoice.Visibility = ViewStates.Gone;                
                locationImageView.SetImageResource(Resource.Drawable.red_dot);
                return;
            }

            checkPrivileges();
            locationImageView.SetImageResource(Resource.Drawable.connection);
        }

        /// <summary>
        /// Hides only the recording controls and turns the location icon red, then forwards the
        /// event to gpsCamera. The password and fingerprint controls are left as they are.
        /// </summary>
        public void OnProviderDisabled(string provider)
        {
            FalconApplication.Msg.Send(this, GetString(Resource.String.location_disabled), ToastLength.Long, logger);
            locationImageView.SetImageResource(Resource.Drawable.red_dot);
            btnRecord.Visibility = ViewStates.Gone;
            phrase.Visibility = ViewStates.Gone;
            gpsCamera.OnProviderDisabled(provider);
        }

        /// <summary>
        /// Shows the recording controls again. Unlike the disabled case, it does not forward to
        /// gpsCamera.
        /// </summary>
        public void OnProviderEnabled(string provider)
        {
            btnRecord.Visibility = ViewStates.Visible;
            phrase.Visibility = ViewStates.Visible;
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
            // gpsCamera is told first, then only Availability.Available shows the recording
            // controls; any other status hides them and shows location_disabled.
            gpsCamera.OnStatusChanged(provider, status, extras);
            if (status == Availability.Available)
            {
                btnRecord.Visibility = ViewStates.Visible;
                phrase.Visibility = ViewStates.Visible;
            }
            else
            {
                FalconApplication.Msg.Send(this, GetString(Resource.String.location_disabled), ToastLength.Long, logger);
                locationImageView.SetImageResource(Resource.Drawable.red_dot);
                btnRecord.Visibility = ViewStates.Gone;
                phrase.Visibility = ViewStates.Gone;
            }
        }

        /*
         * Method that changes the button image back to the microphone.
         */
        public void ChangeButtonImage(ImageButton btn)
        {
            // Called both when the record button stops and when audio arrives, so the icon is
            // reset whichever way the recording ended.
            btn.SetImageResource(Resource.Drawable.mic);
        }
    }
}
