/*
 * Static helpers for an Android step-tracking app: timestamped console logging and an append-only
 * debug file on external storage, bitmap and font loading picked by screen density, culture-aware
 * number parsing and formatting, and a 12-hour clock label. Step-based calorie and distance
 * estimates, the today totals and the active-time cap read or write the shared AppState.Get
 * profile and hour records, so they depend on those values being loaded first. Other helpers
 * detect an emulator, check whether a service of this package is running and open a feedback email
 * chooser. Three nested types hold a value in a static id-keyed table, accept single taps and
 * carry event data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Threading;
//Android
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Net;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Gms.Location;
//Play Services
using Android.Gms.Fitness.Data;
using Android.Gms.Fitness;
using ActivityTracker.Engine;

namespace ActivityTracker
{
    public static class Toolkit
    {
        /// <summary>
        /// NoInlining keeps Log in its own stack frame, so StackFrame(1) is the direct caller and
        /// its method name prefixes the text; the time is written as hh:mm:ss:mmm.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Log(String text = "")
        {
            StackTrace stackTrace = new StackTrace(new StackFrame(1));

            text = stackTrace.GetFrame(0).GetMethod().Name + ". " + text;

            DateTime myTime = DateTime.Now;
            System.Console.WriteLine(myTime.Hour.ToString("D2") + ":" + myTime.Minute.ToString("D2") + ":" + myTime.Second.ToString("D2") + ":" + myTime.Millisecond.ToString("D3") + " " + text);
        }

        public static Color GetColorBlue1()
        {
            return new Color(166, 217, 229);
        }

        public static Color GetColorBlue2()
        {
            return new Color(102, 204, 229);
        }

        public static Typeface AvenirMediumFont(Context context)
        {
            return Typeface.CreateFromAsset(context.Assets, "Fonts/AvenirNextCondensed-Medium.ttf");
        }

        public static Typeface AvenirDemiBoldFont(Context context)
        {
            return Typeface.CreateFromAsset(context.Assets, "Fonts/AvenirNextCondensed-DemiBold.ttf");
        }

        /// <summary>
        /// Math.Round uses banker's rounding, so density 2.625 gives 3 and the 3x sheet, 3.5 gives
        /// 4, 2.5 gives 2, and every value except 3 and 4 (including 2) falls back to the 1x sheet.
        /// </summary>
        public static Bitmap GetIconsBitmap(Context context, BitmapFactory.Options options)
        {
            int id = Resource.Drawable.ic1x;

            double density = Math.Round(context.Resources.DisplayMetrics.Density);

            if (density == 3)
            {
                id = Resource.Drawable.ic3x;
            }
            else if (density == 4)
            {
                id = Resource.Drawable.ic4x;
            }

            return BitmapFactory.DecodeResource(context.Resources, id, options);
        }

        public static Bitmap GetIconsMainBitmap(Context context, BitmapFactory.Options options, bool biggestSize = false)
        {
            int id = Resource.Drawable.iv1x;

            double density = Math.Round(context.Resources.DisplayMetrics.Density);

            if (density == 3)
            {
                id = Resource.Drawable.iv3x;
            }
            else if (density == 4)
            {
                id = Resource.Drawable.iv4x;
            }

            // biggestSize overrides the density choice and always loads the 4x sheet.
            if (biggestSize)
            {
                id = Resource.Drawable.iv4x;
            }

            return BitmapFactory.DecodeResource(context.Resources, id, options);
        }

        public static Bitmap GetOverviewIconsBitmap(Context context, BitmapFactory.Options options)
        {
            int id = Resource.Drawable.dv1x;

            double density = Math.Round(context.Resources.DisplayMetrics.Density);

            if (density == 3)
            {
                id = Resource.Drawable.dv3x;
            }
            else if (density == 4)
            {
                id = Resource.Drawable.dv4x;
            }

            return BitmapFactory.DecodeResource(context.Resources, id, options);
        }

        /// <summary>
        /// Mutate gives the button its own drawable state so the gray SrcIn tint for a disabled
        /// button does not spread to other views that share the same background resource; enabling
        /// clears the filter again.
        /// </summary>
        public static void SetButtonStatus(Button button)
        {
            if (button.Background != null)
            {
                var background = button.Background.Mutate();

                if (button.Enabled)
                {
                    background.SetColorFilter(null);
                }
                else
                {
                    background.SetColorFilter(Color.Gray, PorterDuff.Mode.SrcIn);
                }
            }
        }

        /// <summary>
        /// A value that starts with the culture's decimal separator gets a leading zero, so ".5"
        /// under a "." culture becomes "0.5" before parsing; IndexOf limited to the first
        /// sep.Length characters throws ArgumentOutOfRangeException when the value is shorter than
        /// the separator, empty included.
        /// </summary>
        public static float ConverStringToFloat(String value)
        {
            string sep = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var valueTemp = value;
            if (value.IndexOf(sep, 0, sep.Length) == 0)
            {
                valueTemp = value.Insert(0, "0");
            }

            return Convert.ToSingle(valueTemp, Thread.CurrentThread.CurrentCulture);
        }

        /// <summary>
        /// true gives 1 and false gives 0.
        /// </summary>
        public static float ConverBoolToFloat(Boolean value)
        {
            return Convert.ToSingle(value, Thread.CurrentThread.CurrentCulture);
        }

        /// <summary>
        /// Each call opens ServiceDebug.txt in append mode and closes it again; clearFile truncates
        /// an existing file first. With no message the line reads day-month-year hour:minute,
        /// unpadded, followed by the steps and time arguments.
        /// </summary>
        public static void ServiceLog(int steps, int time, String msg = "", bool clearFile = false)
        {
            String path = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "ServiceDebug.txt");

            if (File.Exists(path) && clearFile == true)
            {
                File.WriteAllText(@path, String.Empty);
            }

            using (StreamWriter outputFile = new StreamWriter(path, true))
            {
                if (msg == "")
                {
                    outputFile.WriteLine(String.Format("{0}-{1}-{2} {3}:{4}: steps {5} at {6}", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year, DateTime.Now.Hour, DateTime.Now.Minute, steps, time));
                }
                else
                {
                    outputFile.WriteLine(msg);
                }

                outputFile.Flush();
                outputFile.Close();
            }
        }

        /// <summary>
        /// Same file and clearing rule as the other overload, but only the message is written, so
        /// an empty call appends a blank line.
        /// </summary>
        public static void ServiceLog(String msg = "", bool clearFile = false)
        {
            String path = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "ServiceDebug.txt");

            if (File.Exists(path) && clearFile == true)
            {
                File.WriteAllText(@path, String.Empty);
            }

            using (StreamWriter outputFile = new StreamWriter(path, true))
            {
                outputFile.WriteLine(msg);

                outputFile.Flush();
                outputFile.Close();
            }
        }

        public static float CaloriesFromSteps(float numberSteps)
        {
            float result;

            // The step length is height times 0.413 when UserSex is 0, else 0.415, unless an
            // explicit UserStepLength overrides it. 100000 / length gives steps per kilometre.
            // For example, height 180 and sex 0 give 74.34, or about 1345.2 steps. With weight 70,
            // a kilometre costs 54.66, so one step is about 0.0406 and 10000 steps about 406.
            float caloriesPerKm = 0.780836f * AppState.Get.UserWeight;
            float stepLength = ((AppState.Get.UserSex == 0) ? 0.413f : 0.415f) * AppState.Get.UserHeight;

            if (AppState.Get.UserStepLength > 0)
            {
                stepLength = AppState.Get.UserStepLength;
            }

            // A length of zero, possible when height is zero and no step length is set, makes
            // stepsPerKm infinite and the result 0.
            float stepsPerKm = 100000 / stepLength;
            // Dividing calories per kilometre by steps per kilometre leaves calories per step,
            // which scales linearly with the step count.
            float caloriesPerStep = caloriesPerKm / stepsPerKm;

            result = caloriesPerStep * numberSteps;

            return result;
        }

        /// <summary>
        /// Uses the same step length as CaloriesFromSteps, so the result is kilometres, converted
        /// to miles when MetricSystem is false; with 1345.2 steps per kilometre, 10000 steps give
        /// about 7.43 km or 4.62 miles.
        /// </summary>
        public static float DistanceFromSteps(float numberSteps)
        {
            float result;

            float stepLength = ((AppState.Get.UserSex == 0) ? 0.413f : 0.415f) * AppState.Get.UserHeight;

            if (AppState.Get.UserStepLength > 0)
            {
                stepLength = AppState.Get.UserStepLength;
            }

            float stepsPerKm = 100000 / stepLength;

            result = numberSteps / stepsPerKm;

            if (!AppState.Get.MetricSystem)
            {
                result = result * 0.621371f;
            }

            return result;
        }

        /// <summary>
        /// N2 formats with group separators and two decimals, then trailing zeros and the separator
        /// are trimmed; under en-US, 1234.5 becomes "1,234.50" then "1,234.5", and 1234 becomes
        /// "1,234". Zeros left of the separator survive, so 100 stays "100". A roundDecimals above
        /// 2 has no visible effect because N2 already rounds to two places.
        /// </summary>
        public static String FormatNumberByRegion(Context context, double number, int roundDecimals = 0)
        {
            CultureInfo ci = Thread.CurrentThread.CurrentCulture;

            if (roundDecimals > 0)
            {
                number = Math.Round(number, roundDecimals);
            }

            String result = number.ToString("N2", ci);

            if (result.Contains(ci.NumberFormat.NumberDecimalSeparator))
            {
                return result.TrimEnd('0').TrimEnd(ci.NumberFormat.NumberDecimalSeparator[0]);
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Maps a 0 to 23 hour to a 12-hour label: 0 gives "12 AM", 12 gives "12 PM", 13 gives "1
        /// PM". Values above 23 still subtract 12, so 25 gives "13 PM".
        /// </summary>
        public static String TimeConverter(int inputHour)
        {
            string amPm = "AM";
            int hour = inputHour;
            if (inputHour == 0)
            {
                hour = 12;
            }
            else if (inputHour == 12)
            {
                amPm = "PM";
            }
            else if (inputHour > 12)
            {
                hour = inputHour - 12;
                amPm = "PM";
            }

            return String.Format("{0} {1}", hour, amPm);
        }

        public static bool IsEmulator()
        {
            String fingerprint = Build.Fingerprint;

            return (fingerprint != null) && (fingerprint.Contains("vbox") || fingerprint.Contains("generic") || fingerprint.Contains("vsemu"));
        }

        /// <summary>
        /// The mailto URI carries the URI-encoded subject and a body of a dashed line, app name
        /// with " Pro" when ProVersion is set, version name and code, device brand and model,
        /// Android release and the first two letters of the language name. Only exceptions from
        /// starting the chooser are caught and logged.
        /// </summary>
        public static void SendEmail(Context context, String emailAddress)
        {
            Intent email = new Intent(Intent.ActionSendto);

            String emailSubject = "Android: Your Title Here";

            PackageInfo packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);

            String pro = (AppState.Get.ProVersion) ? " Pro" : "";

            String emailBody = "";
            emailBody += System.Environment.NewLine + "--------------------" + System.Environment.NewLine;
            emailBody += String.Format("ActivityTracker{0} {1}.{2}{3}", pro, packageInfo.VersionName, packageInfo.VersionCode, System.Environment.NewLine);
            emailBody += Android.OS.Build.Brand + " " + Android.OS.Build.Model + " / Android " + Android.OS.Build.VERSION.Release + " / " + Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.Default).Substring(0, 2);

            String uriText = "mailto:" + emailAddress + "?cc=" + "&subject=" + Android.Net.Uri.Encode(emailSubject) + "&body=" + Android.Net.Uri.Encode(emailBody);

            email.SetType("message/rfc822");
            email.SetData(Android.Net.Uri.Parse(uriText));

            try
            {
                context.StartActivity(Intent.CreateChooser(email, "Export via email..."));
            }

            catch (Exception ex)
            {
                Log(string.Format("Email exception: {0}", ex));
            }
        }

        public static String PublicAppFolderPath()
        {
            return System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "ActivityTracker");
        }

        /// <summary>
        /// Sums steps and time over HoursArray from the front and stops at the first record not
        /// dated today, so the total only counts today's hours that come before any other date; an
        /// empty array, or one starting with another day, stores zeros.
        /// </summary>
        public static void ComputeTodayStats()
        {
            int steps = 0;
            float activeTime = 0;

            foreach (ATHour hour in AppState.Get.HoursArray)
            {
                if (hour.year != DateTime.Now.Year) {
                    break;
                }
                if (hour.month != DateTime.Now.Month) {
                    break;
                }
                if (hour.day != DateTime.Now.Day) {
                    break;
                }

                steps += hour.steps;
                activeTime += hour.time;
            }
            AppState.Get.TodayStepsCount = steps;
            AppState.Get.TodayActiveTime = activeTime;
        }

        /// <summary>
        /// Matches a service whose process name equals the package name and whose class name ends
        /// with the type's short name, so a class named MyStepService would also match StepService.
        /// </summary>
        public static bool IsServiceRunning(Context context, Type serviceClass)
        {

            ActivityManager manager = (ActivityManager)context.GetSystemService(Context.ActivityService);

            var services = manager.GetRunningServices(Int32.MaxValue);
            foreach (var service in services)
            {
                if (service.Process == context.PackageName && service.Service.ClassName.EndsWith(serviceClass.Name))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Any id outside the listed DetectedActivity constants yields an empty string.
        /// </summary>
        public static string GetDetectedActivityString(int activityId)
        {
            string detected;
            switch (activityId)
            {
                case DetectedActivity.Walking:
                    detected = "Walking";
                    break;
                case DetectedActivity.Running:
                    detected = "Running";
                    break;
                case DetectedActivity.OnFoot:
                    detected = "OnFoot";
                    break;
                case DetectedActivity.InVehicle:
                    detected = "InVehicle";
                    break;
                case DetectedActivity.OnBicycle:
                    detected = "OnBicycle";
                    break;
                case DetectedActivity.Still:
                    detected = "Still";
                    break;
                case DetectedActivity.Tilting:
                    detected = "Tilting";
                    break;
                case DetectedActivity.Unknown:
                    detected = "Unknown";
                    break;
                default:
                    detected = "";
                    break;
            }
            return detected;
        }


        /// <summary>
        /// When activeTime exceeds 4 units per step over 60, it is replaced by 1.5 per step over
        /// 60: 600 steps cap at 40, so 50 becomes 15; with zero steps any positive time becomes 0.
        /// </summary>
        public static float FixActiveTime(float activeTime, int steps)
        {
            float maximumMinPerStep = 4f;
            float minutesForStep = 1.5f;
            if (activeTime > (steps * maximumMinPerStep) / 60)
            {
                activeTime = (steps * minutesForStep) / 60;
            }
            return activeTime;
        }



        /// <summary>
        /// The instance holds only an int id; the value lives in a static table, one per closed
        /// type T, and the finalizer removes its entry. Reading Value before it is set throws
        /// KeyNotFoundException.
        /// </summary>
        public class HiddenReference<T>
        {
            static Dictionary<int, T> table = new Dictionary<int, T>();
            static int idgen = 0;
            int id;

            public HiddenReference()
            {
                // The id is taken under the table lock so concurrent constructors never share an
                // id.
                lock (table) id = idgen++;
            }
            ~HiddenReference()
            {
                lock (table) table.Remove(id);
            }

            public T Value
            {
                get { lock (table) return table[id]; }
                set { lock (table) table[id] = value; }
            }
        }


        public class SingleTapConfirm : GestureDetector.SimpleOnGestureListener
        {
            /// <summary>
            /// Returning true makes the GestureDetector report a single tap up as handled, so its
            /// OnTouchEvent result signals a tap.
            /// </summary>
            public override bool OnSingleTapUp(MotionEvent e)
            {
                return true;
            }
        }

        public class CustomEventArgs : EventArgs
        {
            private int id;
            private string key = "";
            private string message = "";
            private float[] data;
            private Action action;

            public string Key
            {
                get { return key; }
                set { key = value; }
            }

            public string Message
            {
                get { return message; }
                set { message = value; }
            }

            public int Id
            {
                get { return id; }
                set { id = value; }
            }

            public float[] Data
            {
                get { return data; }
                set { data = value; }
            }

            public Action Action
            {
                get { return action; }
                set { action = value; }
            }

            public CustomEventArgs(string message, int id = 0, string key = "", Action action = null, float[] data = null)
            {
                this.Key = key;
                this.Message = message;
                this.Id = id;
                this.Data = data;

                // A null action is replaced by a logging lambda, so handlers can invoke Action
                // without a null check.
                if (action == null)
                {
                    this.Action = () => { Log(" CustomEventArgs. Null action executed."); };
                }
                else
                {
                    this.Action = action;
                }
            }
        }
    }
}
