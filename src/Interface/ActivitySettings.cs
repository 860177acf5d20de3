/*
 * Shows one page of a nested settings tree and carries out the data requests that page raises.
 * OnCreate reads the page id from the "Type" extra, builds the header from an icon sheet, and
 * hosts a SettingsScreen fragment. When the fragment asks for a sub-page, another instance of this
 * activity is started for a result, so nested pages form a stack of activities. The fragment's
 * callback sends import, export and delete requests to dialogs, permission checks and further
 * activities; their answers come back through OnActivityResult and OnRequestPermissionsResult. A
 * settingsChanged flag records whether anything changed and is returned to the caller in the
 * "SettingsChanged" extra when the page closes, so it passes up through every nested page.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;
using System.Net.Mail;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;

using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Preferences;

using Android.Net;
using Android.Provider;

using Plugin.InAppBilling;
using Java.IO;
using ActivityTracker.Engine;
using static ActivityTracker.Interface.ActivitySettings;
using Toolkit = ActivityTracker.Toolkit;

namespace ActivityTracker.Interface
{
    [Activity(Label = "SettingsActivity", Theme = "@style/SettingsActivityTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActivitySettings : AppCompatActivity
    {
        public enum SettingsType { ValuePicker, SegmentControl, Switch, Button, SeekBar, Empty };
        /// <summary>
        /// Requests the fragment passes to NotifyParentSettingsChanged. None, ImportXml and
        /// ImportFromGoogleFit also mark the page as changed the moment they arrive.
        /// </summary>
        public enum FunctionCall { None, ImportXml, Export, DeleteData, ImportFromGoogleFit };

        /// <summary>
        /// Request codes for StartActivityForResult and RequestPermissions. Each flow is matched by
        /// its code in OnActivityResult or OnRequestPermissionsResult, so the values must differ
        /// from each other and from the code 0 that Export passes.
        /// </summary>
        public static readonly int REQUEST_CODE_OPEN_DIRECTORY = 1;
        public static readonly int REQUEST_CODE_SELECT_FILE = 2;
        public static readonly int REQUEST_CODE_SUBMENU_OPENED = 3;

        public static readonly int REQUEST_IMPORT_GOOGLEFIT = 4;

        /// <summary>
        /// Two separate permission codes let OnRequestPermissionsResult resume the right flow: the
        /// Google Fit import or the XML file picker.
        /// </summary>
        public static readonly int REQUEST_READ_WRITE_PERMISSIONS_FIT = 5;
        public static readonly int REQUEST_READ_WRITE_PERMISSIONS_XML = 6;

        public const int BODY_SENSORS = 0;
        public const int NOTIFICATIONS = 1;

        private string screenName = "";
        private SettingsScreens settingsScreens;
        private int screenId;
        private TextView settingsTitle;
        private ImageView buttonClose;
        private ImageView buttonBack;
        /// <summary>
        /// True once anything on this page or a nested page has changed. It is only ever set to
        /// true in this class and goes back to the caller as the "SettingsChanged" extra.
        /// </summary>
        private bool settingsChanged;
        private Android.Support.V4.App.FragmentTransaction fragmentTransaction;
        private SettingsScreen fragment;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_settings);

            settingsScreens = new SettingsScreens(this);
            settingsChanged = false;

            var iconsBmpOptions = new BitmapFactory.Options();
            iconsBmpOptions.InScaled = false;
            var IconsBitmap = Toolkit.GetIconsBitmap(this, iconsBmpOptions);

            // Icons are cut from one sheet in square tiles whose side grows with the rounded
            // density. For example, a density of 2.625 rounds to 3, which gives 90 px
            // tiles. The close icon is then the tile at x = 90 and the back icon the tile at x =
            // 180.
            var scale = (float)Math.Round(Resources.DisplayMetrics.Density);
            float positionSize = 30 * scale;

            // The extra is read as a serializable object and parsed through ToString, so either a
            // string or a boxed number works. A missing or non-numeric extra throws here, before
            // any view is set up.
            screenId = int.Parse(Intent.GetSerializableExtra("Type").ToString());
            screenName = settingsScreens.GetScreenName(screenId);

            RelativeLayout settingsHeader = FindViewById<RelativeLayout>(Resource.Id.settingsHeader);
            settingsTitle = FindViewById<TextView>(Resource.Id.settingsTitle);
            buttonBack = FindViewById<ImageView>(Resource.Id.buttonBack);
            buttonClose = FindViewById<ImageView>(Resource.Id.button_settings_close);
            settingsTitle.Text = screenName;
            settingsTitle.Typeface = Toolkit.AvenirDemiBoldFont(this);
            settingsTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 25f);
            settingsTitle.SetTextColor(Color.White);

            // Used by the header button. It always returns Result.Ok, so the caller has to read
            // the "SettingsChanged" extra to learn whether anything changed.
            EventHandler CloseAction = delegate
            {
                Intent resultIntent = new Intent();
                resultIntent.PutExtra("SettingsChanged", settingsChanged);
                SetResult(Result.Ok, resultIntent);
                this.Finish();
            };

            // Only the root page removes the back arrow and wires the close button. Nested pages
            // keep their close view but get no handler for it here, and their back arrow does the
            // same as close, which returns one level up.
            if (screenId == settingsScreens.MainScreenId)
            {
                settingsHeader.RemoveView(buttonBack);
                buttonClose.SetImageBitmap(Bitmap.CreateBitmap(IconsBitmap, (int)(1f * positionSize), (int)(0f * positionSize), (int)positionSize, (int)positionSize));
                buttonClose.Click += delegate
                {
                    CloseAction.Invoke(this, new EventArgs());
                };
            }
            else
            {
                buttonBack.SetImageBitmap(Bitmap.CreateBitmap(IconsBitmap, (int)(2f * positionSize), (int)(0f * positionSize), (int)positionSize, (int)positionSize));
                buttonBack.Click += delegate
                {
                    CloseAction.Invoke(this, new EventArgs());
                };
            }

            //Load the first fragment
            fragmentTransaction = SupportFragmentManager.BeginTransaction();
            // The id, the starting UI language and the icon sheet are set as properties before the
            // transaction commits, so they are in place before the fragment is attached.
            fragment = new SettingsScreen();
            fragment.ScreenId = screenId;
            // Only the two-letter language code is kept, e.g. "en" for an English (United States)
            // UI.
            fragment.InitialDeviceLocale = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            fragment.IconsBitmap = IconsBitmap;

            // Each sub-page opens as a new instance of this activity with e.Message as its "Type".
            // The flag it returns is picked up in OnActivityResult under
            // REQUEST_CODE_SUBMENU_OPENED.
            fragment.OnNewPageRequest += delegate (object sender, Toolkit.CustomEventArgs e) {
                Intent intent = new Intent(this, typeof(ActivitySettings));
                intent.PutExtra("Type", e.Message);
                StartActivityForResult(intent, REQUEST_CODE_SUBMENU_OPENED);
            };

            // Separate if tests send each request value to exactly one handler. None runs no
            // handler and only marks the page changed in the switch below.
            fragment.NotifyParentSettingsChanged = (id) => {
                if (id == FunctionCall.ImportXml)
                {
                    //Import from XML
                    ImportFromXml();
                }

                if (id == FunctionCall.ImportFromGoogleFit)
                {
                    //Import from Google Fit
                    ImportFromGoogleFit(savedInstanceState);
                }

                if (id == FunctionCall.Export)
                {
                    //Export Data request
                    Export();
                }

                if (id == FunctionCall.DeleteData)
                {
                    //Delete all data
                    HandleDeleteDataRequest();
                }

                // The flag is set as soon as the request arrives, before its dialog is answered,
                // so a cancelled Google Fit import still reports a change. Export never sets it
                // here, and DeleteData sets it only after the user confirms.
                switch (id)
                {
                    case FunctionCall.None:
                    case FunctionCall.ImportFromGoogleFit:
                    case FunctionCall.ImportXml:
                        settingsChanged = true;
                        break;
                }
            };

            // The fragment is added with the screen name as its tag.
            fragmentTransaction = SupportFragmentManager.BeginTransaction();
            fragmentTransaction.Add(Resource.Id.frame_container, fragment, screenName);
            fragmentTransaction.Commit();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Gives the same result as CloseAction. The flag is stored with Result.Ok before Finish
        /// and the base call, so the caller receives it.
        /// </summary>
        public override void OnBackPressed()
        {
            Intent resultIntent = new Intent();
            resultIntent.PutExtra("SettingsChanged", settingsChanged);
            SetResult(Result.Ok, resultIntent);
            this.Finish();
            base.OnBackPressed();
        }

        /// <summary>
        /// Handles results from three flows by request code: a nested page, the XML picker and the
        /// GoogleFit activity. Both import branches return on their own, and any other code falls
        /// through with no effect.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {           
            // A child page's flag can only raise this one. A false reply leaves an earlier true in
            // place, so a change two levels down still reaches the root.
            if (requestCode == ActivitySettings.REQUEST_CODE_SUBMENU_OPENED)
            {
                //If the submenu requested a settings reload, storing that info
                if (data.GetBooleanExtra("SettingsChanged", false))
                {
                    settingsChanged = data.GetBooleanExtra("SettingsChanged", false);
                }
            }

            //Handling an import from XML
            if (requestCode == ActivitySettings.REQUEST_CODE_SELECT_FILE)
            {
                // The picker returns no Intent when the user backs out without choosing a file.
                if (data == null)
                {
                    //No file was returned
                    return;
                }

                Android.Net.Uri uri = data.Data;

                //Importing the file into our app
                ContentResolver cr = this.ContentResolver;
                // The chosen document is copied onto DataIO.FilePath, replacing any file there
                // because File.Create truncates, and the load below reads that copy.
                DataIO dataIo = new DataIO();
                string newFilePath = dataIo.FilePath;

                try
                {
                    using (Stream fis = cr.OpenInputStream(uri))
                    {
                        using (Stream fos = System.IO.File.Create(newFilePath))
                        {
                            int length;
                            byte[] bytes = new byte[1024];
                            // Read returns 0 at the end of the stream, and each pass writes only
                            // the bytes actually read. For example, a 2500 byte file is written as
                            // 1024, 1024 and 452 bytes.
                            while ((length = fis.Read(bytes, 0, 1024)) > 0)
                            {
                                fos.Write(bytes, 0, length);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed open or copy is logged and ends the import before DeleteAllData
                    // runs, so the stored data stays untouched.
                    Toolkit.Log(ex.ToString());

                    if (IsFinishing)
                    {
                        //Avoid crash
                        return;
                    }

                    CustomAlert alert = new CustomAlert(this, Resources.GetString(Resource.String.dialog_import_error_title), Resources.GetString(Resource.String.dialog_import_inaccessible_error_message), CustomAlertTypes.Default);
                    alert.AddAction(Resources.GetString(Resource.String.settings_dialog_ok), delegate { });
                    alert.Show();

                    return;
                }

                //Deleting all "current" data
                dataIo.DeleteAllData(false);

                //Reading data from the file
                dataIo.LoadDataFromFile();

                //Reloading the data
                ActivityTracker.Engine.Engine engine = new ActivityTracker.Engine.Engine(15f);
                // The order is: delete the current data, load the copied file, then build a new
                // Engine from the loaded data and recompute today's stats. HandleDeleteDataRequest
                // uses the same rebuild pair after a delete.
                engine.PopulateInternalArrays();
                Toolkit.ComputeTodayStats();

                if (IsFinishing)
                {
                    //Avoid crash
                    return;
                }

                // After this dialog, the broadcast tells listeners of "AppMainNotificationSetting"
                // that stored data changed. settingsChanged was already set when the import was
                // requested.
                CustomAlert alert2 = new CustomAlert(this, Resources.GetString(Resource.String.dialog_import_error_title), Resources.GetString(Resource.String.dialog_import_okay_message), CustomAlertTypes.Default);
                alert2.AddAction(Resources.GetString(Resource.String.settings_dialog_ok), delegate { });
                alert2.Show();

                //Notify the main screen that the data was modified
                SendBroadcast(new Intent("AppMainNotificationSetting"));

                return;
            }

            //Handling an import from Google Fit
            if (requestCode == REQUEST_IMPORT_GOOGLEFIT && data != null)
            {
                // This is the result from the GoogleFit activity; one left with back brings no
                // data and changes nothing. "notAvailable" takes priority, and in that case no
                // import flags are read.
                if (data.GetBooleanExtra("notAvailable", false))
                {
                    //Google Fit is not installed, asking the user to install it
                    string message = Resources.GetString(Resource.String.dialog_googlefit_import_title);
                    string detailsMessage = Resources.GetString(Resource.String.dialog_googlefit_install_or_update_message);

                    if (IsFinishing)
                    {
                        //Avoid crash
                        return;
                    }

                    CustomAlert alert = new CustomAlert(this, message, detailsMessage, CustomAlertTypes.Default);
                    alert.AddAction(Resources.GetString(Resource.String.settings_dialog_ok), delegate
                    {
                        alert.Dismiss();
                    });
                    alert.Show();
                    return;
                }

                // Reached only when Google Fit is available. Unless importSuccess is true, nothing
                // is shown and the flag is left alone.
                if (data.GetBooleanExtra("importSuccess", false))
                {
                    // Inside this branch the extra is true, so this always sets the flag.
                    settingsChanged = data.GetBooleanExtra("importSuccess", false);

                    bool allDataReceived = data.GetBooleanExtra("allDataReceived", false);
                    string message = Resources.GetString(Resource.String.dialog_googlefit_import_success_message_complete);
                    string detailsMessage = Resources.GetString(Resource.String.dialog_googlefit_import_success_details_complete);
                    
                    // A partial import still takes the success path but swaps in the incomplete
                    // title and details.
                    if (allDataReceived == false)
                    {
                        message = Resources.GetString(Resource.String.dialog_import_title);
                        detailsMessage = Resources.GetString(Resource.String.dialog_googlefit_import_success_details_incomplete);
                    }

                    if (IsFinishing)
                    {
                        //Avoid crash
                        return;
                    }

                    CustomAlert alert = new CustomAlert(this, message, detailsMessage, CustomAlertTypes.Default);
                    // The dialog cannot be dismissed by Back or by touching outside it, so the
                    // user has to press OK.
                    alert.SetCanceledOnTouchOutside(false);
                    alert.SetCancelable(false);
                    alert.AddAction(Resources.GetString(Resource.String.settings_dialog_ok), delegate
                    {
                        //Done
                    });
                    alert.Show();

                    //Notify the main screen that the data was modified
                    SendBroadcast(new Intent("AppMainNotificationSetting"));
                    return;
                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Any single denial is logged and ends the flow. An empty grantResults array skips the
            // loop and continues as if every permission was granted.
            if (requestCode == REQUEST_READ_WRITE_PERMISSIONS_FIT)
            {
                for (int i = 0; i < grantResults.Count(); i++)
                {
                    if (grantResults[i] == global::Android.Content.PM.Permission.Denied)
                    {
                        Toolkit.Log(permissions[i] + " was denied");
                        return;
                    }
                }

                //Permission was granted, proceed
                StartActivityForResult(new Intent(this, typeof(GoogleFit)), REQUEST_IMPORT_GOOGLEFIT);
                return;
            }
            // This is a separate if, not an else-if. The Fit branch always returns, so the else
            // below only passes other codes, such as the 0 sent by Export, to the base class.
            if (requestCode == REQUEST_READ_WRITE_PERMISSIONS_XML)
            {
                for (int i = 0; i < grantResults.Count(); i++)
                {
                    if (grantResults[i] == global::Android.Content.PM.Permission.Denied)
                    {
                        Toolkit.Log(permissions[i] + " was denied");
                        return;
                    }
                }

                //Permission was granted, proceed
                Intent intent = new Intent(Intent.ActionGetContent);
                // Once both permissions are granted, the same text/xml picker as in ImportFromXml
                // opens, and its file comes back under REQUEST_CODE_SELECT_FILE.
                intent.SetType("text/xml");
                intent = Intent.CreateChooser(intent, "Choose a file");
                StartActivityForResult(intent, ActivitySettings.REQUEST_CODE_SELECT_FILE);
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        /// <summary>
        /// Explains the Google Fit import and, on Continue, checks read and write storage access.
        /// If both are granted it starts the GoogleFit activity; otherwise, on Android 6.0 and
        /// later, it asks for them and resumes in OnRequestPermissionsResult. Below 6.0 with a
        /// permission missing, Continue does nothing.
        /// </summary>
        private void ImportFromGoogleFit(Bundle savedInstanceState)
        {
            if (IsFinishing)
            {
                //Avoid crash
                return;
            }

            string message = Resources.GetString(Resource.String.dialog_googlefit_import_title);
            string detailsMessage = Resources.GetString(Resource.String.dialog_googlefit_import_details);

            CustomAlert alert = new CustomAlert(this, message, detailsMessage, CustomAlertTypes.Default);
            alert.AddAction(Resources.GetString(Resource.String.settings_dialog_continue), delegate
            {
                String[] requestedPermissions = { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage };
                // From API 23 the activity's own CheckSelfPermission is used, and before that the
                // support PermissionChecker. Both results are compared as ints against
                // Permission.Granted.
                int readPermissionCheck = Build.VERSION.SdkInt >= BuildVersionCodes.M ? (int)CheckSelfPermission(requestedPermissions[0]) : PermissionChecker.CheckSelfPermission(this, requestedPermissions[0]);
                int writerPermissionCheck = Build.VERSION.SdkInt >= BuildVersionCodes.M ? (int)CheckSelfPermission(requestedPermissions[1]) : PermissionChecker.CheckSelfPermission(this, requestedPermissions[1]);

                if (readPermissionCheck == (int)global::Android.Content.PM.Permission.Granted && writerPermissionCheck == (int)global::Android.Content.PM.Permission.Granted)
                {
                    //Permission granted 
                    StartActivityForResult(new Intent(this, typeof(GoogleFit)), REQUEST_IMPORT_GOOGLEFIT);
                }
                else
                {
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                    {
                        RequestPermissions(requestedPermissions, REQUEST_READ_WRITE_PERMISSIONS_FIT);
                    }
                }
            });
            alert.AddAction(Resources.GetString(Resource.String.settings_dialog_cancel), delegate
            {
                //Cancelled
            });
            alert.Show();
        }

        /// <summary>
        /// Shows the import message and the warning, separated by a blank line, with only an OK
        /// action. OK goes through the same permission gate as ImportFromGoogleFit and then opens a
        /// text/xml picker whose file is handled in OnActivityResult.
        /// </summary>
        private void ImportFromXml()
        {
            if (IsFinishing)
            {
                //Avoid crash
                return;
            }

            string message = Resources.GetString(Resource.String.dialog_import_message) + System.Environment.NewLine + System.Environment.NewLine + Resources.GetString(Resource.String.dialog_import_warning_message);
            CustomAlert alert = new CustomAlert(this, Resources.GetString(Resource.String.dialog_import_title), message, CustomAlertTypes.Default);
            alert.AddAction(Resources.GetString(Resource.String.settings_dialog_ok), delegate
            {
                String[] requestedPermissions = { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage };
                int readPermissionCheck = Build.VERSION.SdkInt >= BuildVersionCodes.M ? (int)CheckSelfPermission(requestedPermissions[0]) : PermissionChecker.CheckSelfPermission(this, requestedPermissions[0]);
                int writerPermissionCheck = Build.VERSION.SdkInt >= BuildVersionCodes.M ? (int)CheckSelfPermission(requestedPermissions[1]) : PermissionChecker.CheckSelfPermission(this, requestedPermissions[1]);
                if (readPermissionCheck == (int)global::Android.Content.PM.Permission.Granted && writerPermissionCheck == (int)global::Android.Content.PM.Permission.Granted)
                {
                    //Permission granted 
                    Intent intent = new Intent(Intent.ActionGetContent);
                    intent.SetType("text/xml");
                    intent = Intent.CreateChooser(intent, "Choose a file");
                    StartActivityForResult(intent, ActivitySettings.REQUEST_CODE_SELECT_FILE);
                }
                else
                {
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                    {
                        RequestPermissions(requestedPermissions, REQUEST_READ_WRITE_PERMISSIONS_XML);
                    }
                }
            });
            alert.Show();
        }

        /// <summary>
        /// Offers Email and Share of the data as XML. Permissions are requested with code 0 and not
        /// waited for, so the dialog appears at once and that permission result goes to the base
        /// handler.
        /// </summary>
        private void Export()
        {
            if (IsFinishing)
            {
                //Avoid crash
                return;
            }

            //Sharing files to other app
            String[] requestedPermissions = { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage };
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                RequestPermissions(requestedPermissions, 0);
            }

            CustomAlert alert = new CustomAlert(this, Resources.GetString(Resource.String.settings_export_menu_title), Resources.GetString(Resource.String.settings_export_menu_detail), CustomAlertTypes.Default);
            alert.AddAction("Email", delegate
            {
                // Each action first writes the current data under AppState.Get.XMLLock, then makes
                // a temporary copy and exposes it through FileProvider. The authority string must
                // match a provider the app declares, or GetUriForFile throws.
                DataIO dataIo = new DataIO();
                dataIo.WriteDataToFile(AppState.Get.XMLLock, false);
                Java.IO.File filelocation = new Java.IO.File(dataIo.CreateTempDataFile());

                Intent sendIntent = new Intent(Intent.ActionSend);
                sendIntent.SetType("text/xml");

                sendIntent.PutExtra(Intent.ExtraSubject, Resources.GetString(Resource.String.settings_export_email_title));
                sendIntent.PutExtra(Intent.ExtraText, Resources.GetString(Resource.String.settings_export_email_text));
                sendIntent.PutExtra(Intent.ExtraStream, FileProvider.GetUriForFile(ApplicationContext, "com.zenmezo.ActivityTracker.fileprovider", filelocation));

                // If the chooser fails to start, the exception is only logged and the user sees no
                // message.
                try
                {
                    StartActivity(Intent.CreateChooser(sendIntent, Resources.GetString(Resource.String.settings_export_email_chooser)));
                }
                catch (Exception ex)
                {
                    Toolkit.Log(string.Format("Email exception: {0}", ex));
                }
            });
            // Share sends only the file, without the subject and body text that the Email action
            // adds.
            alert.AddAction(Resources.GetString(Resource.String.action_share), delegate
            {
                DataIO dataIo = new DataIO();
                dataIo.WriteDataToFile(AppState.Get.XMLLock, false);
                Java.IO.File filelocation = new Java.IO.File(dataIo.CreateTempDataFile());

                Intent sendIntent = new Intent(Intent.ActionSend);
                sendIntent.SetType("text/xml");
                sendIntent.PutExtra(Intent.ExtraStream, FileProvider.GetUriForFile(ApplicationContext, "com.zenmezo.ActivityTracker.fileprovider", filelocation));
                try
                {
                    StartActivity(Intent.CreateChooser(sendIntent, Resources.GetString(Resource.String.settings_export_email_chooser)));
                }
                catch (Exception ex)
                {
                    Toolkit.Log(string.Format("Email exception: {0}", ex));
                }
            });
            alert.Show();
        }

        /// <summary>
        /// Asks for confirmation before wiping data. Only Continue deletes, marks the page changed,
        /// shows a confirmation, rebuilds stats and notifies listeners; Cancel leaves everything as
        /// it is.
        /// </summary>
        private void HandleDeleteDataRequest()
        {
            if (IsFinishing)
            {
                //Avoid crash
                return;
            }

            CustomAlert alert = new CustomAlert(this, Resources.GetString(Resource.String.dialog_import_title), Resources.GetString(Resource.String.settings_misc_clear_warning_message), CustomAlertTypes.Default);
            alert.AddAction(Resources.GetString(Resource.String.settings_dialog_continue), delegate
            {
                // Checked again because the activity may have started finishing while the dialog
                // was open, in which case nothing is deleted.
                if (IsFinishing)
                {
                    //Avoid crash
                    return;
                }

                DataIO dataIO = new DataIO();
                // DeleteAllData gets true here, where the XML import passes false.
                dataIO.DeleteAllData(true);

                // Set only after the user confirms, unlike the imports, which mark the change when
                // they are requested.
                settingsChanged = true;

                //Showing a confirmation
                CustomAlert alert2 = new CustomAlert(this, Resources.GetString(Resource.String.dialog_deleted_title), Resources.GetString(Resource.String.settings_misc_clear_confirmation_message), CustomAlertTypes.Default);
                alert2.AddAction(Resources.GetString(Resource.String.settings_dialog_ok), delegate { });
                alert2.Show();

                //Recomputing stats
                ActivityTracker.Engine.Engine engine = new ActivityTracker.Engine.Engine(15f);
                engine.PopulateInternalArrays();
                Toolkit.ComputeTodayStats();

                //Notify the main screen that the data was modified
                SendBroadcast(new Intent("AppMainNotificationSetting"));
            });

            alert.AddAction(Resources.GetString(Resource.String.settings_dialog_cancel), delegate
            {
                //Do nothing
            });

            alert.Show();
        }
    }
}
