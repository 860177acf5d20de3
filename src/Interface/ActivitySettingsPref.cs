/*
 * Shows one settings row for the Android support preference library: an icon cut from a shared
 * sprite sheet, a title, an optional summary and one widget chosen by the settings type. The
 * widget is a switch, a pair of exclusive toggle buttons, a seek bar, a value label that opens a
 * picker dialog, a forward arrow, or nothing. The long constructor or Initialize supplies the
 * configuration. Each bind rebuilds the widget from fieldValue, the row's single stored value, and
 * user changes are written back to it and reported through the callback action. The callback gets
 * a string in most cases, a float for the daily goal and the int 0 for arrow and empty rows. For
 * some rows, a build without the pro version opens a purchase dialog instead of applying the
 * change.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Preferences;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using ActivityTracker.Droid;

namespace ActivityTracker.Interface
{
  /// <summary>
  /// Registers the type with the Java runtime under a name that differs from the C# class name, so
  /// Java-side references must use the registered name.
  /// </summary>
  [Register("ActivityTracker.Interface.SettingsPreference")]
  public class ActivitySettingsPref : Preference
  {
    /// <summary>
    /// Context used to create every child view and the picker dialog, and to read resources and
    /// display metrics; set first by init.
    /// </summary>
    private Context preferenceContext;
    /// <summary>
    /// Compared against SettingsIds values, and against 4050 for the switch, to choose picker
    /// contents, unit conversions, callback values and purchase gating.
    /// </summary>
    private int preferenceId;
    private string preferenceTitle;
    private string preferenceSummary;
    private string buttonOption1Text;
    private string buttonOption2Text;
    private float iconCutX;
    private float iconCutY;
    /// <summary>
    /// Single stored value of the row; its meaning depends on the row. It is 1 or 0 for switches
    /// and option pairs, ten times the seek bar progress, a picker index, a weekly target, or a
    /// measurement in kilograms or centimetres.
    /// </summary>
    private float fieldValue;
    private LinearLayout widgetFrame;
    private TextView title;
    private TextView summary;
    private ImageView imageView;
    /// <summary>
    /// Recreated each time the value picker widget is built, so handlers from an earlier bind stay
    /// on the old dialog.
    /// </summary>
    private Dialog pickerDialog;

    /// <summary>
    /// Public so other code can reach the current buttons; both are replaced on every bind of a
    /// segment row.
    /// </summary>
    public ToggleButton buttonOption1;
    public ToggleButton buttonOption2;
    private ImageView buttonNext;
    public Switch switchButton;
    private SeekBar seekBar;
    private TextView seekBarValue;
    private TextView pickerTextView;
    private NumberPicker firstPicker;
    private NumberPicker secondPicker;
    /// <summary>
    /// Filled by the Generate methods before the picker is built; secondPickerValues is only
    /// assigned by the weight generator.
    /// </summary>
    private string[] firstPickerValues;
    private string[] secondPickerValues;
    /// <summary>
    /// Indexes into the arrays above, derived from fieldValue. When no entry matches, they keep
    /// whatever value they held before.
    /// </summary>
    private int firstPickerSelectedValueIndex;
    private int secondPickerSelectedValueIndex;
    /// <summary>
    /// Selects kilograms and centimetres when true, or pounds, feet and inches when false, for the
    /// weight, height and step length pickers.
    /// </summary>
    private bool metricSystem;

    ActivitySettings.SettingsType preferenceType;
    /// <summary>
    /// Receives every user change; it is invoked without a null check, so any row with an
    /// interactive widget needs one.
    /// </summary>
    private Action<Object> preferenceCallbackAction;
    private Bitmap iconsBitmap;

    /// <summary>
    /// Scaled density, used to turn the fixed sizes below into pixels; for example, 70 at scale 3
    /// gives a 210-pixel button.
    /// </summary>
    private float scale;
    private float dx;
    private Typeface font;

    public bool MetricSystem
    {
      get
      {
        return metricSystem;
      }

      set
      {
        metricSystem = value;
      }
    }

    /// <summary>
    /// init runs first because the density reads below go through preferenceContext, which init
    /// assigns.
    /// </summary>
    public ActivitySettingsPref(Context context, int id, string title, string summary, Bitmap iconsBitmap, float iconCutX, float iconCutY, ActivitySettings.SettingsType type,
      string buttonOption1Text = "", string buttonOption2Text = "", float initialValue = 0, Action<Object> callbackAction = null, bool metricSystem = false) : base(context)
    {
      init(context);
      this.preferenceId = id;
      this.preferenceTitle = title;
      this.preferenceSummary = summary;
      this.preferenceType = type;
      this.preferenceCallbackAction = callbackAction;
      this.iconsBitmap = iconsBitmap;
      this.buttonOption1Text = buttonOption1Text;
      this.buttonOption2Text = buttonOption2Text;
      this.iconCutX = iconCutX;
      this.iconCutY = iconCutY;
      this.metricSystem = metricSystem;
      fieldValue = initialValue;
      scale = preferenceContext.Resources.DisplayMetrics.ScaledDensity;
      // Icons come from one sprite sheet laid out in square tiles of dx pixels. iconCutX and
      // iconCutY are tile column and row indexes, not pixels. For example, a screen density of 2.6
      // rounds to 3, so dx is 90 and tile (2, 1) starts at pixel (180, 90).
      dx = 30 * (float)Math.Round(preferenceContext.Resources.DisplayMetrics.Density);

      font = Toolkit.AvenirMediumFont(preferenceContext);
    }

    /// <summary>
    /// Constructor for XML inflation; it sets only the context and layout, so Initialize must run
    /// before the row is bound, as binding reads the type, icon sheet and font.
    /// </summary>
    public ActivitySettingsPref(Context context, IAttributeSet attrs) : base(context, attrs)
    {
      init(context);
    }

    public ActivitySettingsPref(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    {
      init(context);
    }

    void init(Context ctx)
    {
      preferenceContext = ctx;
      this.LayoutResource = Resource.Layout.settings_pref_base_layout;
    }

    /// <summary>
    /// Sets the same fields as the long constructor except metricSystem, which keeps its earlier
    /// value and can be changed through MetricSystem.
    /// </summary>
    public void Initialize(int id, string title, string summary, Bitmap iconsBitmap, float iconCutX, float iconCutY, ActivitySettings.SettingsType type,
      string buttonOption1Text = "", string buttonOption2Text = "", float initialValue = 0, Action<Object> callbackAction = null)
    {
      this.preferenceId = id;
      this.preferenceTitle = title;
      this.preferenceSummary = summary;
      this.preferenceType = type;
      this.preferenceCallbackAction = callbackAction;
      this.iconsBitmap = iconsBitmap;
      this.buttonOption1Text = buttonOption1Text;
      this.buttonOption2Text = buttonOption2Text;
      this.iconCutX = iconCutX;
      this.iconCutY = iconCutY;
      fieldValue = initialValue;
      scale = preferenceContext.Resources.DisplayMetrics.ScaledDensity;
      dx = 30 * (float)Math.Round(preferenceContext.Resources.DisplayMetrics.Density);

      font = Toolkit.AvenirMediumFont(preferenceContext);
    }

    /// <summary>
    /// Views are looked up on every bind because the holder may belong to a recycled row.
    /// ConfigureWidget runs last, as it fills widgetFrame and imageView found here.
    /// </summary>
    public override void OnBindViewHolder(PreferenceViewHolder holder)
    {
      base.OnBindViewHolder(holder);

      imageView = (ImageView)holder.FindViewById(Resource.Id.imageViewLayout);
      title = (TextView)holder.FindViewById(Resource.Id.TitleLAyout);
      summary = (TextView)holder.FindViewById(Resource.Id.summaryLayout);
      widgetFrame = (LinearLayout)holder.FindViewById(Resource.Id.widgetFrame);

      title.Text = preferenceTitle;
      title.Typeface = font;
      title.SetTextColor(Color.LightGray);

      summary.SetTextColor(Color.DarkGray);
      summary.Typeface = font;

      // An empty summary hides its view so the title stands alone. The view stays in the
      // layout, as a recycled row may bind a summary to it later.
      if (string.IsNullOrEmpty(preferenceSummary))
      {
        summary.Visibility = ViewStates.Gone;
      }
      else
      {
        summary.Visibility = ViewStates.Visible;
        summary.Text = preferenceSummary;
      }

      ConfigureWidget();
    }

    /// <summary>
    /// A tap anywhere on the row is forwarded to the widget's own click handler, so row and widget
    /// act alike. Switch, segment and seek bar rows ignore row taps. The forwarded views exist only
    /// after a bind.
    /// </summary>
    protected override void OnClick()
    {
      base.OnClick();

      switch (preferenceType)
      {
        case ActivitySettings.SettingsType.ValuePicker:
          pickerTextView.PerformClick();
          break;
        case ActivitySettings.SettingsType.Button:
          buttonNext.PerformClick();
          break;
        case ActivitySettings.SettingsType.Empty:
          ManagePreferenceTap();
          break;
        default:
          return;
      }
    }

    /// <summary>
    /// Every branch except the default clears or refills widgetFrame and sets the icon tile; an
    /// unknown type leaves the frame as the last bind left it.
    /// </summary>
    void ConfigureWidget()
    {
      switch (preferenceType)
      {
        case ActivitySettings.SettingsType.ValuePicker:
          CreateValuePickerWidget();
          break;
        case ActivitySettings.SettingsType.SegmentControl:
          CreateSegmentControlWidget();
          break;
        case ActivitySettings.SettingsType.Switch:
          CreateSwitchControlWidget();
          break;
        case ActivitySettings.SettingsType.Button:
          CreateButtonWidget();
          break;
        case ActivitySettings.SettingsType.SeekBar:
          CreateSeekBarWidget();
          break;
        case ActivitySettings.SettingsType.Empty:
          widgetFrame.RemoveAllViews();
          // Empty rows show only the icon; their taps are handled by ManagePreferenceTap.
          imageView.SetImageBitmap(Bitmap.CreateBitmap(iconsBitmap, (int)(iconCutX * dx), (int)(iconCutY * dx), (int)dx, (int)dx));
          break;
        default:
          return;
      }
    }

    /// <summary>
    /// Builds a switch whose checked state follows fieldValue and reports each change as "True" or
    /// "False".
    /// </summary>
    private void CreateSwitchControlWidget()
    {
      widgetFrame.RemoveAllViews();

      imageView.SetImageBitmap(Bitmap.CreateBitmap(iconsBitmap, (int)(iconCutX * dx), (int)(iconCutY * dx), (int)dx, (int)dx));
      // A ColorStateList uses the first state set that matches, so the empty set, which matches
      // any state, must come last. Disabled or checked thumbs are green and all others gray.
      ColorStateList thumbStates = new ColorStateList(new int[][] {
                new int[]{-Android.Resource.Attribute.StateEnabled},
                new int[]{Android.Resource.Attribute.StateChecked},
                new int[0]
            },
          new int[]{
                Color.Green,
                Color.Green,
                Color.Gray
            });
      // Tracks are gray when disabled and light gray otherwise.
      ColorStateList trackStates = new ColorStateList(new int[][] {
                new int[]{-Android.Resource.Attribute.StateEnabled},
                new int[0]
            },
        new int[]{
                Color.Gray,
                Color.LightGray
            });

      switchButton = new Switch(preferenceContext);
      switchButton.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
      // The tint setters are only called on API 23 and later; older devices keep the default
      // switch colours.
      if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
      {
        switchButton.TrackTintList = trackStates;
        switchButton.ThumbTintList = thumbStates;
        switchButton.TrackTintMode = PorterDuff.Mode.Overlay;
      }

      // Only a stored value of exactly 1 starts the switch checked.
      switchButton.Checked = fieldValue == 1;
      // On row 4050 without the pro version, the handler sets the switch back to the stored state
      // and opens the purchase dialog, so the callback is not invoked for that change.
      switchButton.CheckedChange += (a, b) =>
      {
        if (!AppState.Get.ProVersion)
        {
          if (preferenceId == 4050)
          {
            switchButton.Checked = fieldValue == 1;

            Business.Transactions iapEntity = new Business.Transactions();
            iapEntity.ShowPurchaseDialog(preferenceContext);
            return;
          }
        }

        preferenceCallbackAction.Invoke(switchButton.Checked.ToString());
      };

      widgetFrame.AddView(switchButton);
    }

    /// <summary>
    /// Builds two exclusive toggle buttons. On the two theme rows, the first button stands for 0;
    /// on all other rows, it stands for 1.
    /// </summary>
    private void CreateSegmentControlWidget()
    {
      widgetFrame.RemoveAllViews();

      // Text size is the base size times the rounded scale; for example, scale 2.625 rounds to 3
      // and gives 4 × 3 = 12, while scale 4 gives 3 × 4 = 12.
      int textSize = 4;
      if (scale > 3)
        textSize = 3;

      imageView.SetImageBitmap(Bitmap.CreateBitmap(iconsBitmap, (int)(iconCutX * dx), (int)(iconCutY * dx), (int)dx, (int)dx));
      LinearLayout.LayoutParams btParams = new LinearLayout.LayoutParams((int)(70 * scale), (int)(40 * scale));
      // The negative right margin pulls the second button over the first one's edge so the pair
      // reads as one control.
      btParams.RightMargin = (int)(-8 * scale);
      buttonOption1 = new ToggleButton(preferenceContext);
      buttonOption1.LayoutParameters = btParams;
      buttonOption1.SetPadding(0, 0, 0, 0);
      buttonOption1.TextOff = buttonOption1Text;
      buttonOption1.TextOn = buttonOption1Text;
      buttonOption1.TextSize = (float)(textSize * (int)Math.Round(scale));

      // A ToggleButton flips its own state before Click fires, so the gated branch calls Toggle to
      // undo it before opening the purchase dialog.
      buttonOption1.Click += (a, b) =>
      {
        if (!AppState.Get.ProVersion)
        {
          if (preferenceId == (int)SettingsIds.TodayWidgetTheme || preferenceId == (int)SettingsIds.MainNotifTheme)
          {
            buttonOption1.Toggle();

            Business.Transactions iapEntity = new Business.Transactions();
            iapEntity.ShowPurchaseDialog(preferenceContext);
            return;
          }
        }

        // Each button stores the value it stands for: 1 for the first option, 0 on the two rows
        // that store their choice inverted. The callback receives "0" or "1".
        fieldValue = (preferenceId == (int)SettingsIds.TodayWidgetTheme || preferenceId == (int)SettingsIds.MainNotifTheme) ? 0 : 1;
        ToggleOptionButtons(buttonOption1);
        preferenceCallbackAction.Invoke(fieldValue.ToString());
      };

      buttonOption2 = new ToggleButton(preferenceContext);
      buttonOption2.LayoutParameters = new LinearLayout.LayoutParams((int)(70 * scale), (int)(40 * scale));
      buttonOption2.SetPadding(0, 0, 0, 0);
      buttonOption2.TextOff = buttonOption2Text;
      buttonOption2.TextOn = buttonOption2Text;
      buttonOption2.TextSize = (float)(textSize * (int)Math.Round(scale));

      // Mirrors the first button's handler with the stored values swapped.
      buttonOption2.Click += (a, b) =>
      {
        if (!AppState.Get.ProVersion)
        {
          if (preferenceId == (int)SettingsIds.TodayWidgetTheme || preferenceId == (int)SettingsIds.MainNotifTheme)
          {
            buttonOption2.Toggle();

            Business.Transactions iapEntity = new Business.Transactions();
            iapEntity.ShowPurchaseDialog(preferenceContext);
            return;
          }
        }

        fieldValue = (preferenceId == (int)SettingsIds.TodayWidgetTheme || preferenceId == (int)SettingsIds.MainNotifTheme) ? 1 : 0;
        ToggleOptionButtons(buttonOption2);
        preferenceCallbackAction.Invoke(fieldValue.ToString());
      };

      // The initial selection inverts on the two theme rows: there, 0 selects the first button;
      // elsewhere, 1 selects it and any other value selects the second.
      if (preferenceId == (int)SettingsIds.TodayWidgetTheme || preferenceId == (int)SettingsIds.MainNotifTheme)
      {
        if (fieldValue == 0)
          ToggleOptionButtons(buttonOption1);
        else
          ToggleOptionButtons(buttonOption2);
      }
      else
      {
        if (fieldValue == 1)
          ToggleOptionButtons(buttonOption1);
        else
          ToggleOptionButtons(buttonOption2);
      }

      // Adding option 1 first places it on the left.
      widgetFrame.AddView(buttonOption1);
      widgetFrame.AddView(buttonOption2);
    }

    /// <summary>
    /// Builds a forward arrow taken from tile column 3, row 0 of the sheet. A tap on it or on the
    /// row invokes the callback with the int 0.
    /// </summary>
    private void CreateButtonWidget()
    {
      widgetFrame.RemoveAllViews();

      imageView.SetImageBitmap(Bitmap.CreateBitmap(iconsBitmap, (int)(iconCutX * dx), (int)(iconCutY * dx), (int)dx, (int)dx));
      buttonNext = new ImageView(preferenceContext);
      buttonNext.LayoutParameters = new LinearLayout.LayoutParams((int)(30 * scale), (int)(30 * scale));
      buttonNext.SetImageBitmap(Bitmap.CreateBitmap(iconsBitmap, (int)(3 * dx), 0, (int)dx, (int)dx));
      buttonNext.Click += (a, b) =>
      {
        preferenceCallbackAction.Invoke(0);
      };
      widgetFrame.AddView(buttonNext);
    }

    /// <summary>
    /// Builds a seek bar with a value label to its right. The label first shows the raw stored
    /// value, for example "50".
    /// </summary>
    private void CreateSeekBarWidget()
    {
      widgetFrame.RemoveAllViews();

      imageView.SetImageBitmap(Bitmap.CreateBitmap(iconsBitmap, (int)(iconCutX * dx), (int)(iconCutY * dx), (int)dx, (int)dx));
      seekBarValue = new TextView(preferenceContext);
      seekBarValue.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
      seekBarValue.Typeface = font;
      seekBarValue.SetTextColor(Color.LightGray);
      seekBarValue.Text = fieldValue.ToString();

      seekBar = new SeekBar(preferenceContext);
      seekBar.LayoutParameters = new LinearLayout.LayoutParams((int)(140 * scale), (int)(140 * scale));
      // The stored value is the one the callback reports, ten times the progress. The animated
      // setter exists from API 24 on.
      if (Build.VERSION.SdkInt < BuildVersionCodes.N)
      {
        // Progress is set before Max is lowered to 9; the default maximum is 100, so a progress up
        // to 9 is kept either way.
        seekBar.Progress = (int)(fieldValue / 10);
      }
      else
      {
        seekBar.SetProgress((int)(fieldValue / 10), true);
      }
      // The range is 0 to 9.
      seekBar.Max = 9;
      // The handler is attached after the initial progress is set, so building the widget does not
      // invoke the callback.
      seekBar.ProgressChanged += (a, b) =>
      {
        int progressValue = seekBar.Progress * 10;
        // Progress 0 gives 0, which is raised to 10, so progress 0 and 1 both report 10; progress
        // 4 reports 40.
        if (progressValue < 10)
          progressValue = progressValue + 10;
        else if (progressValue > 90)
          progressValue = progressValue - 10;

        seekBarValue.Text = progressValue.ToString();
        preferenceCallbackAction.Invoke(progressValue.ToString());
      };

      widgetFrame.AddView(seekBar);
      widgetFrame.AddView(seekBarValue);
    }

    /// <summary>
    /// Builds the value label and its picker dialog. GeneratePickerValues must run first, since it
    /// fills the arrays and selection indexes the label and pickers read. CreatePicker runs last,
    /// because its layout helpers write into pickerTextView.
    /// </summary>
    private void CreateValuePickerWidget()
    {
      widgetFrame.RemoveAllViews();
      pickerDialog = new Dialog(preferenceContext);

      string suffix = "";
      if (preferenceId == (int)SettingsIds.UserWeight && metricSystem)
        suffix = " kg";
      else if (preferenceId == (int)SettingsIds.UserWeight && !metricSystem)
        suffix = " lbs";

      imageView.SetImageBitmap(Bitmap.CreateBitmap(iconsBitmap, (int)(iconCutX * dx), (int)(iconCutY * dx), (int)dx, (int)dx));
      GeneratePickerValues();
      if (pickerTextView != null)
        widgetFrame.RemoveView(pickerTextView);

      pickerTextView = new TextView(preferenceContext);
      pickerTextView.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
      pickerTextView.Typeface = font;
      pickerTextView.SetTextColor(Color.LightGray);
      // Stat and transparency rows open the purchase dialog without the pro version; every other
      // picker row opens the dialog directly.
      pickerTextView.Click += (sender, e) =>
      {
        if (preferenceId == (int)SettingsIds.MainNotifLeftStat || preferenceId == (int)SettingsIds.MainNotifRightStat || preferenceId == (int)SettingsIds.TodayWidgetTransparency || preferenceId == (int)SettingsIds.TodayWidgetLeftStat || preferenceId == (int)SettingsIds.TodayWidgetRightStat || preferenceId == (int)SettingsIds.WatchAppLeftStat || preferenceId == (int)SettingsIds.WatchAppRightStat)
        {
          if (!AppState.Get.ProVersion)
          {
            Business.Transactions iapEntity = new Business.Transactions();
            iapEntity.ShowPurchaseDialog(preferenceContext);
            return;
          }

          pickerDialog.Show();
          return;
        }

        pickerDialog.Show();
      };

      // secondPickerValues is null unless the weight generator ran for this row.
      if (secondPickerValues == null)
      {
        pickerTextView.Text = firstPickerValues[firstPickerSelectedValueIndex] + suffix;
      }
      else
      {
        pickerTextView.Text = firstPickerValues[firstPickerSelectedValueIndex] + secondPickerValues[secondPickerSelectedValueIndex] + suffix;
      }

      widgetFrame.AddView(pickerTextView);
      CreatePicker();
    }

    /// <summary>
    /// Fills the dialog from the settings_picker layout and wires OK and Cancel. The title is 80%
    /// of the screen width, so a 1080-pixel screen gives 864 pixels.
    /// </summary>
    private void CreatePicker()
    {
      pickerDialog.SetContentView(Resource.Layout.settings_picker);
      pickerDialog.SetCanceledOnTouchOutside(true);

      TextView dialogTitle = pickerDialog.FindViewById<TextView>(Resource.Id.title);

      LinearLayout.LayoutParams titleParams = new LinearLayout.LayoutParams((int)(preferenceContext.Resources.DisplayMetrics.WidthPixels * 0.8), LinearLayout.LayoutParams.WrapContent);
      titleParams.SetMargins(0, (int)(15 * scale), 0, 0);
      dialogTitle.LayoutParameters = titleParams;
      dialogTitle.SetPadding(0, 0, 0, 0);
      dialogTitle.Text = preferenceTitle;
      dialogTitle.SetTextSize(ComplexUnitType.Sp, 20);
      dialogTitle.Typeface = font;
      dialogTitle.SetTextColor(Color.White);
      dialogTitle.Gravity = GravityFlags.Center;

      Button buttonPositive = pickerDialog.FindViewById<Button>(Resource.Id.buttonOk);
      Button buttonNegative = pickerDialog.FindViewById<Button>(Resource.Id.buttonCancel);

      buttonPositive.Typeface = font;
      buttonNegative.Typeface = font;

      // Weight uses two wheels, whole units and tenths, plus a unit label; every other row uses
      // one wheel.
      if (preferenceId == (int)SettingsIds.UserWeight)
      {
        if (metricSystem)
          CreateDoublePickerLayout(pickerDialog, "kg");
        else
          CreateDoublePickerLayout(pickerDialog, "lbs");
      }
      else
      {
        CreateSinglePickerLayout(pickerDialog);
      }

      // OK converts the wheel position into fieldValue by row, updates the label, invokes the
      // callback and closes the dialog. Cancel only closes it, leaving fieldValue and the label
      // unchanged.
      buttonPositive.Click += (a, b) =>
      {
        switch (preferenceId)
        {
          case (int)SettingsIds.DailyGoal:
            // Index to weekly target; for example, index 2 gives 3500 × 3 = 10,500. The callback
            // receives the float itself, not a string.
            fieldValue = 3500 * (firstPicker.Value + 1);
            pickerTextView.Text = Toolkit.FormatNumberByRegion(preferenceContext, fieldValue, 0);
            preferenceCallbackAction.Invoke(fieldValue);
            break;
          case (int)SettingsIds.UserWeight:
            // Adds the whole-unit entry and the decimal entry, each passed through
            // Toolkit.ConverStringToFloat. The selection indexes are not set here; the next bind
            // derives them again from fieldValue.
            fieldValue = Toolkit.ConverStringToFloat(firstPickerValues[firstPicker.Value]) + Toolkit.ConverStringToFloat(secondPickerValues[secondPicker.Value]);
            if (metricSystem)
            {
              pickerTextView.Text = fieldValue.ToString() + " kg";
              preferenceCallbackAction.Invoke(fieldValue.ToString());
            }
            else
            {
              pickerTextView.Text = fieldValue.ToString() + " lbs";
              // The label stays in pounds but the row keeps, and the callback gets, kilograms. For
              // example, 160 lbs becomes about 72.57.
              fieldValue = fieldValue * 0.453592f;
              preferenceCallbackAction.Invoke(fieldValue.ToString());
            }
            break;
          case (int)SettingsIds.UserHeight:
            // Strips all but digits and dots before parsing: "175 cm" gives 175. An imperial entry
            // such as 5' 8" parses as 58 and is replaced below.
            fieldValue = int.Parse(Regex.Replace(firstPickerValues[firstPicker.Value], "[^0-9.]", ""));
            pickerTextView.Text = firstPickerValues[firstPicker.Value];
            if (metricSystem)
            {
              preferenceCallbackAction.Invoke(fieldValue.ToString());
            }
            else
            {
              // Picker entries start at 1' 0", so index 56 is 5' 8". That converts to (int)(152.4
              // + 20.32) = 172 cm.
              int feetValue = firstPicker.Value / 12 + 1;
              int inchValue = firstPicker.Value % 12;

              int valueToMetricSystem = (int)(feetValue * 30.48f + inchValue * 2.54f);

              // The row keeps centimetres, as the picker values are generated from them.
              fieldValue = valueToMetricSystem;
              preferenceCallbackAction.Invoke(valueToMetricSystem.ToString());
            }
            break;
          case (int)SettingsIds.UserStepLength:
            // Index 0 is the Auto entry. Stripping its text leaves no digits for int.Parse, so it
            // is mapped to 0 before parsing is reached.
            if (firstPicker.Value == 0)
              fieldValue = 0;
            else
              fieldValue = int.Parse(Regex.Replace(firstPickerValues[firstPicker.Value], "[^0-9.]", ""));

            pickerTextView.Text = firstPickerValues[firstPicker.Value];
            if (metricSystem)
              preferenceCallbackAction.Invoke(fieldValue.ToString());
            else
            {
              // Inches to centimetres, truncated. For example, 30 inches gives 76. The row keeps
              // centimetres, as the picker values are generated from them.
              int valueToMetricSystem = (int)(fieldValue * 2.54f);
              fieldValue = valueToMetricSystem;
              preferenceCallbackAction.Invoke(valueToMetricSystem.ToString());
            }

            break;
          // Maps the chosen label back to 1 to 5 by comparing it with the same resource strings
          // used to build the entries. If none match, the value stays 2.
          case (int)SettingsIds.AccelerometerSensitivity:
            fieldValue = 2;
            if (firstPickerValues[firstPicker.Value] == preferenceContext.Resources.GetString(Resource.String.very_pos_low))
              fieldValue = 1;
            if (firstPickerValues[firstPicker.Value] == preferenceContext.Resources.GetString(Resource.String.pos_low))
              fieldValue = 2;
            if (firstPickerValues[firstPicker.Value] == preferenceContext.Resources.GetString(Resource.String.neutral))
              fieldValue = 3;
            if (firstPickerValues[firstPicker.Value] == preferenceContext.Resources.GetString(Resource.String.pos_high))
              fieldValue = 4;
            if (firstPickerValues[firstPicker.Value] == preferenceContext.Resources.GetString(Resource.String.very_pos_high))
              fieldValue = 5;

            pickerTextView.Text = firstPickerValues[firstPicker.Value];
            preferenceCallbackAction.Invoke(fieldValue.ToString());
            break;
          // Stat and transparency rows, and any other id not listed, store the wheel index itself;
          // for example, the second entry stores 1.
          default:
            fieldValue = firstPicker.Value;
            pickerTextView.Text = firstPickerValues[firstPicker.Value];
            firstPickerSelectedValueIndex = firstPicker.Value;
            preferenceCallbackAction.Invoke(firstPicker.Value.ToString());
            break;
        }
        pickerDialog.Dismiss();
      };

      buttonNegative.Click += (a, b) =>
      {
        pickerDialog.Dismiss();
      };
    }

    /// <summary>
    /// Builds one wheel spanning every entry. BlockDescendants keeps the wheel's text field from
    /// taking focus for typing, and the wheel stops at both ends instead of wrapping.
    /// </summary>
    private void CreateSinglePickerLayout(Dialog dialog)
    {
      LinearLayout layout = dialog.FindViewById<LinearLayout>(Resource.Id.pickerLayout);

      firstPicker = new NumberPicker(preferenceContext);
      firstPicker.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
      firstPicker.MinValue = 0;
      firstPicker.MaxValue = firstPickerValues.Length - 1;
      firstPicker.SetDisplayedValues(firstPickerValues);
      firstPicker.Value = firstPickerSelectedValueIndex;
      firstPicker.DescendantFocusability = DescendantFocusability.BlockDescendants;
      firstPicker.WrapSelectorWheel = false;

      // The daily goal label shows only the formatted target, without the daily average that the
      // wheel entry carries.
      if (preferenceId == (int)SettingsIds.DailyGoal)
        pickerTextView.Text = Toolkit.FormatNumberByRegion(preferenceContext, 3500 * (firstPicker.Value + 1), 0);
      else
        pickerTextView.Text = firstPickerValues[firstPicker.Value];

      layout.AddView(firstPicker);
    }

    /// <summary>
    /// Lays out the whole-unit wheel, the tenths wheel and a unit label side by side.
    /// </summary>
    private void CreateDoublePickerLayout(Dialog dialog, string textViewString = "")
    {
      LinearLayout layout = dialog.FindViewById<LinearLayout>(Resource.Id.pickerLayout);
      layout.SetGravity(GravityFlags.Center);
      layout.Orientation = Orientation.Horizontal;
      firstPicker = new NumberPicker(preferenceContext);
      firstPicker.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
      secondPicker = new NumberPicker(preferenceContext);
      secondPicker.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
      TextView pickerTextViewMetric = new TextView(preferenceContext);
      pickerTextViewMetric.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
      pickerTextViewMetric.Text = textViewString;

      firstPicker.MinValue = 0;
      firstPicker.MaxValue = firstPickerValues.Length - 1;
      firstPicker.SetDisplayedValues(firstPickerValues);
      firstPicker.Value = firstPickerSelectedValueIndex;
      firstPicker.DescendantFocusability = DescendantFocusability.BlockDescendants;
      firstPicker.WrapSelectorWheel = false;

      secondPicker.MinValue = 0;
      secondPicker.MaxValue = secondPickerValues.Length - 1;
      secondPicker.SetDisplayedValues(secondPickerValues);
      secondPicker.Value = secondPickerSelectedValueIndex;
      secondPicker.DescendantFocusability = DescendantFocusability.BlockDescendants;
      secondPicker.WrapSelectorWheel = false;

      // For example, "72" + ".5" + " " + "kg" gives "72.5 kg", with the decimal separator taken
      // from the current culture.
      pickerTextView.Text = firstPickerValues[firstPicker.Value] + secondPickerValues[secondPicker.Value] + " " + textViewString;
      layout.AddView(firstPicker);
      layout.AddView(secondPicker);
      layout.AddView(pickerTextViewMetric);
    }

    /// <summary>
    /// Fills the picker arrays and selection indexes for the row's id. Every id not listed, such as
    /// the stat rows, gets the foot and activity entries. The return value is always 0.
    /// </summary>
    private int GeneratePickerValues()
    {
      switch (preferenceId)
      {
        case (int)SettingsIds.DailyGoal:
          GenerateWeeklyTargetValues();
          break;
        case (int)SettingsIds.UserWeight:
          GenerateWeightPickerValues();
          break;
        case (int)SettingsIds.UserHeight:
          GenerateHeightPickerValues();
          break;
        case (int)SettingsIds.UserStepLength:
          GenerateStepLengthPickerValues();
          break;
        case (int)SettingsIds.TodayWidgetTransparency:
          GenerateTransparencyPickerValues();
          break;
        case (int)SettingsIds.AccelerometerSensitivity:
          GenerateSensitivityValues();
          break;
        default:
          GenerateLeftRightStatValues();
          break;
      }

      return 0;
    }

    /// <summary>
    /// Builds 80 weekly targets from 3,500 to 280,000, each followed by its daily average. Integer
    /// division makes 10,500 show an average of 1,500. A stored value that is not an exact multiple
    /// selects nothing.
    /// </summary>
    private void GenerateWeeklyTargetValues()
    {
      firstPickerValues = new string[80];
      for (int value = 0; value < 80; value++)
      {
        int weeklyTarget = (value + 1) * 3500;
        firstPickerValues[value] = Toolkit.FormatNumberByRegion(preferenceContext, weeklyTarget, 0) + " (" + Toolkit.FormatNumberByRegion(preferenceContext, weeklyTarget / 7, 0) +
          " " + preferenceContext.Resources.GetString(Resource.String.stats_average) + ")";
        if (weeklyTarget == fieldValue)
          firstPickerSelectedValueIndex = value;
      }
    }

    /// <summary>
    /// The decimal column uses the culture's separator, so cultures with a decimal comma show
    /// entries such as ",5".
    /// </summary>
    private void GenerateWeightPickerValues()
    {
      string sep = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;

      secondPickerValues = new string[] { sep + "0", sep + "1", sep + "2", sep + "3", sep + "4", sep + "5", sep + "6", sep + "7", sep + "8", sep + "9" };
      if (metricSystem)
      {
        // Metric whole entries run from 30 to 299 kg. A stored 72.46 selects 72 at index 42, and
        // its fraction rounds to 0.5, selecting index 5. A fraction rounding to 1.0 matches no
        // entry.
        firstPickerValues = new string[270];
        for (int value = 0; value < firstPickerValues.Length; value++)
        {
          int v = 30 + value;
          if (v == (int)fieldValue)
            firstPickerSelectedValueIndex = value;
          firstPickerValues[value] = v.ToString();
          for (int i = 0; i < secondPickerValues.Length; i++)
          {
            if ((float)Math.Round(fieldValue - (int)fieldValue, 1) == Toolkit.ConverStringToFloat(secondPickerValues[i]))
              secondPickerSelectedValueIndex = i;
          }
        }
      }
      else
      {
        // Imperial whole entries run from 60 to 659 lbs.
        firstPickerValues = new string[600];
        for (int value = 0; value < firstPickerValues.Length; value++)
        {
          // The stored value is in kilograms and is converted to pounds, rounded to tenths, for
          // selection. For example, 70 kg is 154.32 lbs, so the picker shows 154 and the decimal
          // column shows .3.
          double pounds = Math.Round(fieldValue * 2.20462f, 1);
          // The decimal entry is matched against the rounded fraction, so 154.3 selects 154 and
          // .3.
          int lb = (int)pounds;
          float lbDec = (float)Math.Round(pounds - lb, 1);

          int v = 60 + value;
          if (v == lb)
            firstPickerSelectedValueIndex = value;
          firstPickerValues[value] = v.ToString();

          for (int i = 0; i < secondPickerValues.Length; i++)
          {
            if (lbDec == Toolkit.ConverStringToFloat(secondPickerValues[i]))
              secondPickerSelectedValueIndex = i;
          }
        }
      }
    }

    private void GenerateHeightPickerValues()
    {
      if (metricSystem)
      {
        firstPickerValues = new string[200];
        for (int value = 0; value < firstPickerValues.Length; value++)
        {
          // Metric entries run from 50 to 249 cm and are matched exactly, so a non-integer stored
          // value selects nothing.
          int v = 50 + value;
          if (v == fieldValue)
            firstPickerSelectedValueIndex = value;
          firstPickerValues[value] = string.Format("{0} cm", v);
        }
      }
      else
      {
        // Imperial entries cover 1' 0" to 9' 11", twelve per foot, in the order the OK handler
        // decodes.
        firstPickerValues = new string[108];
        int cnt = 0;
        for (int foot = 1; foot <= 9; foot++)
        {
          for (int inch = 0; inch <= 11; inch++)
          {
            // Stored centimetres are converted to whole inches and then split. For example, 172 cm
            // is about 67.7 inches, which rounds to 68 and gives 5' 8".
            float storedFeet = Convert.ToInt32(fieldValue * 0.393701) / 12;
            float storedInches = Convert.ToInt32(fieldValue * 0.393701) % 12;

            firstPickerValues[cnt] = string.Format("{0}' {1}\"", foot, inch);
            if (storedFeet == foot && storedInches == inch)
              firstPickerSelectedValueIndex = cnt;

            cnt++;
          }
        }
      }
    }

    private void GenerateStepLengthPickerValues()
    {
      if (metricSystem)
      {
        // Index 0 is Auto; entries 1 to 120 stand for 21 to 140 cm.
        firstPickerValues = new string[121];
        firstPickerValues[0] = "Auto";
        for (int value = 1; value < firstPickerValues.Length; value++)
        {
          int v = value + 20;

          firstPickerValues[value] = v.ToString() + " cm";
          // The fieldValue check keeps a stored 0, meaning Auto, from selecting a numbered entry.
          if (v == fieldValue && fieldValue > 0)
            firstPickerSelectedValueIndex = value;
        }
      }
      else
      {
        // Index 0 is Auto, followed by 47 inch entries.
        firstPickerValues = new string[48];
        firstPickerValues[0] = "Auto";
        for (int value = 1; value < firstPickerValues.Length; value++)
        {
          int v = value + 8;

          firstPickerValues[value] = v.ToString() + "\"";
          // Stored centimetres are converted to whole inches, with a floor of 8. For example,
          // 71 cm (28" stored truncated) is about 27.95, which rounds to 28". The imperial
          // entries cover 9" to 55".
          if (v == Math.Max(Convert.ToInt32(fieldValue * 0.393701), 8) && fieldValue > 0)
            firstPickerSelectedValueIndex = value;
        }
      }
    }

    /// <summary>
    /// The five sensitivity labels stand for stored values 1 to 5, so a stored 3 selects index 2.
    /// </summary>
    private void GenerateSensitivityValues()
    {
      firstPickerValues = new string[5];
      firstPickerValues[0] = preferenceContext.Resources.GetString(Resource.String.very_pos_low);
      firstPickerValues[1] = preferenceContext.Resources.GetString(Resource.String.pos_low);
      firstPickerValues[2] = preferenceContext.Resources.GetString(Resource.String.neutral);
      firstPickerValues[3] = preferenceContext.Resources.GetString(Resource.String.pos_high);
      firstPickerValues[4] = preferenceContext.Resources.GetString(Resource.String.very_pos_high);

      for (int value = 0; value < firstPickerValues.Length; value++)
      {
        if ((value + 1) == fieldValue)
          firstPickerSelectedValueIndex = value;
      }
    }

    /// <summary>
    /// The stored value is the index itself: 0 for the right foot, 1 for the left foot and 2 for
    /// activity.
    /// </summary>
    private void GenerateLeftRightStatValues()
    {
      firstPickerValues = new string[] { preferenceContext.Resources.GetString(Resource.String.right_foot), preferenceContext.Resources.GetString(Resource.String.left_foot), preferenceContext.Resources.GetString(Resource.String.activity) };
      for (int value = 0; value < firstPickerValues.Length; value++)
      {
        if (value == fieldValue)
          firstPickerSelectedValueIndex = value;
      }
    }

    /// <summary>
    /// Values above 4 are clamped in fieldValue itself, so a stored 7 becomes 4 before it is used
    /// as the index.
    /// </summary>
    private void GenerateTransparencyPickerValues()
    {
      firstPickerValues = new string[5];
      if (fieldValue > 4)
        fieldValue = 4;

      firstPickerValues[0] = preferenceContext.Resources.GetString(Resource.String.very_pos_low);
      firstPickerValues[1] = preferenceContext.Resources.GetString(Resource.String.pos_low);
      firstPickerValues[2] = preferenceContext.Resources.GetString(Resource.String.neutral);
      firstPickerValues[3] = preferenceContext.Resources.GetString(Resource.String.pos_high);
      firstPickerValues[4] = preferenceContext.Resources.GetString(Resource.String.very_pos_high);

      firstPickerSelectedValueIndex = (int)(fieldValue);
    }

    /// <summary>
    /// Advances the built wheel to the next entry, wrapping to 0, and can skip one index. With
    /// three entries at index 1, skipping 2 lands on 0. It stores the index as fieldValue and
    /// reports it, so it suits rows whose value is the index, and it needs the picker from a prior
    /// bind.
    /// </summary>
    public void ChangePickerSelectedIndex(bool skipIndex = false, int indexValue = 0)
    {
      int value = (firstPicker.Value + 1) % firstPickerValues.Length;

      if (skipIndex && value == indexValue)
      {
        value = (value + 1) % firstPickerValues.Length;
      }

      firstPicker.Value = value;
      fieldValue = value;
      firstPickerSelectedValueIndex = value;
      pickerTextView.Text = firstPickerValues[firstPicker.Value];
      preferenceCallbackAction.Invoke(firstPicker.Value.ToString());
    }

    /// <summary>
    /// Handles taps on empty rows. Backup, restore and clear data open the purchase dialog without
    /// the pro version; every other tap invokes the callback with the int 0.
    /// </summary>
    void ManagePreferenceTap()
    {
      if (preferenceId == (int)SettingsIds.BackupActivitiesData || preferenceId == (int)SettingsIds.RestoreActivitiesData || preferenceId == (int)SettingsIds.ClearData)
      {
        if (!AppState.Get.ProVersion)
        {
          Business.Transactions iapEntity = new Business.Transactions();
          iapEntity.ShowPurchaseDialog(preferenceContext);
          return;
        }
      }

      preferenceCallbackAction.Invoke(0);
    }

    /// <summary>
    /// Any button other than option 2 counts as option 1's side, so option 2 is the one cleared.
    /// Nothing changes unless the row is a segment control.
    /// </summary>
    public void ToggleOptionButtons(ToggleButton buttonClicked)
    {
      ToggleButton buttonToBeClearer = buttonOption2;

      if (buttonClicked == buttonOption2)
        buttonToBeClearer = buttonOption1;

      if (preferenceType == ActivitySettings.SettingsType.SegmentControl)
      {
        buttonClicked.Checked = true;
        buttonToBeClearer.Checked = false;
      }
    }
  }
}
