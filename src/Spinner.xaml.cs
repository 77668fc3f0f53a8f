/*
 * Builds a numeric spinner in code: a two-column grid with a digit-filtering text box on the left
 * and up and down repeat buttons stacked on the right, around a Value dependency property kept
 * between LowerRange and UpperRange. Button clicks and arrow keys change Value, and its change
 * callback clamps it, enables or disables the buttons and writes it into the text box. Text
 * changes flow back the other way: in-range text is parsed into Value and reported through
 * ValueChanged, so a button click raises that event whenever the displayed text changes. Leaving
 * the text box snaps its text onto a step counted from LowerRange.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZensaTro
{
    [System.ComponentModel.Description("Spinner control allows a double value to increment/decrement within a given range")]
    public class Spinner : Grid
    {
        NumberOnlyTextBox DisplayBox;
        RepeatButton UpButton;
        RepeatButton DownButton;

        public delegate void ValueChangedDelegate(object sender, double Value);
        /// <summary>
        /// Raised from the text-changed handler with the committed number, not from the Value
        /// property callback.
        /// </summary>
        public event ValueChangedDelegate ValueChanged;
        bool InTesting = false;
        private double _BaseHeight = 30;


        public Spinner()
        {
            // Builds the buttons and text box before anything can set Value, because the Value
            // callback reads all three.
            BuildControl();
            // An empty handler is attached so the handler can raise ValueChanged without a null
            // check when nothing else has subscribed.
            ValueChanged += new ValueChangedDelegate((sender, Value) => { });
        }


        public double BaseHeight { get { return _BaseHeight; } set { _BaseHeight = value; } }

        #region Properties

        public static readonly DependencyProperty ValueProperty =
             DependencyProperty.Register("Value", typeof(double), typeof(Spinner),
             new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.None, ValuePropertyChanged));

        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        /// <summary>
        /// Assigning d.Value inside this callback runs the callback again. The outer call then
        /// finishes afterwards, so its button states are applied last.
        /// </summary>
        private static void ValuePropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            Spinner d = depObj as Spinner;
            if (d != null)
            {
                if (d.Value >= d.UpperRange)
                {
                    // Clamps to the highest step reachable from LowerRange. With range 0 to 10 and
                    // step 3, a Value of 12 becomes 10 - 10 % 3 = 9.
                    d.Value = d.UpperRange - (d.UpperRange - d.LowerRange) % d.IncrememtAmount;

                    d.UpButton.IsEnabled = false;
                }
                else
                {
                    d.UpButton.IsEnabled = true;
                }
                if (d.Value <= d.LowerRange)
                {
                    d.Value = d.LowerRange;
                    d.DownButton.IsEnabled = false;
                }
                else
                {
                    d.DownButton.IsEnabled = true;
                }
                // Writing the text raises DisplayBox_TextChanged, which raises ValueChanged. If
                // the text is already the same, that event does not fire.
                d.DisplayBox.Text = d.Value.ToString();
            }
        }

        public static readonly DependencyProperty UpperRangeProperty =
            DependencyProperty.Register("UpperRange", typeof(double), typeof(Spinner),
            new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.None));

        public double UpperRange
        {
            get { return (double)GetValue(UpperRangeProperty); }
            // Only re-enables the up button when Value is below the new limit; Value itself is not
            // clamped here. A SetValue call or a binding skips this wrapper.
            set
            {
                SetValue(UpperRangeProperty, value);
                if (this.Value < value) UpButton.IsEnabled = true;
            }
        }

        public static readonly DependencyProperty LowerRangeProperty =
            DependencyProperty.Register("LowerRange", typeof(double), typeof(Spinner),
            new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.None));

        public double LowerRange
        {
            get { return (double)GetValue(LowerRangeProperty); }
            set
            {
                // Like UpperRange, only re-enables the down button and leaves Value as it is.
                SetValue(LowerRangeProperty, value);
                if (this.Value > value) DownButton.IsEnabled = true;
            }
        }

        public static readonly DependencyProperty IncrememtAmountProperty =
            DependencyProperty.Register("IncrememtAmount", typeof(double), typeof(Spinner),
            new FrameworkPropertyMetadata((double)1, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// All snapping uses % with this step, counted from LowerRange.
        /// </summary>
        public double IncrememtAmount { get { return (double)GetValue(IncrememtAmountProperty); } set { SetValue(IncrememtAmountProperty, value); } }

        #endregion

        /// <summary>
        /// Columns come first so the children's column settings have columns to land in.
        /// </summary>
        void BuildControl()
        {
            AddDefinitions();
            Grid ButtonContainer = BuildButtonGrid();
            BuildSpinnerButtons(ButtonContainer);
            BuildDisplayBox();
        }

        void BuildDisplayBox()
        {
            DisplayBox = new NumberOnlyTextBox();
            DisplayBox.Width = double.NaN;
            DisplayBox.Height = 19;

            DisplayBox.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            DisplayBox.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            DisplayBox.SetValue(Grid.ColumnProperty, 0);
            // The handlers are attached after the initial text is set, so building the control
            // raises no ValueChanged.
            DisplayBox.Text = Value.ToString();
            DisplayBox.TextChanged += DisplayBox_TextChanged;
            DisplayBox.LostFocus += DisplayBox_LostFocus;
            DisplayBox.PreviewKeyDown += DisplayBox_PreviewKeyDown;
            this.Children.Add(DisplayBox);
        }

        /// <summary>
        /// Snaps pos down to a step counted from low_. When the next step would reach high_, it
        /// returns the highest reachable step instead. With 0, 10 and step 3, pos 8 gives 9 because
        /// 8 + 3 &gt;= 10, and pos 5 gives 5 - 5 % 3 = 3.
        /// </summary>
        private double GetTheNearestValue(double low_, double high_, double delta, double pos)
        {
            if (pos >= high_ || pos + delta >= high_) return high_ - (high_ - low_) % delta;
            else return pos - (pos - low_) % delta;
        }

        private void DisplayBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Rewrites a negative zero as plain 0 before range checks.
            if (DisplayBox.Text.Equals("-0")) DisplayBox.Text = "0";
            try
            {

                // Only the first check that matches applies. For example, with range 0 to 10 and
                // step 3, 11 becomes 9, -5 becomes 0 and 5 becomes 3.
                double i = Convert.ToDouble(DisplayBox.Text);

                if (i > UpperRange) DisplayBox.Text = (UpperRange - (UpperRange - LowerRange) % IncrememtAmount).ToString();
                else if (i < LowerRange) DisplayBox.Text = LowerRange.ToString();
                else if ((i - LowerRange) % IncrememtAmount != 0) DisplayBox.Text = GetTheNearestValue(LowerRange, UpperRange, IncrememtAmount, i).ToString();
            }
            catch
            {
                DisplayBox.Text = Value.ToString();
            }
        }

        /// <summary>
        /// The arrow keys step Value just as the buttons do. The Value callback clamps the result,
        /// and the key is not marked handled.
        /// </summary>
        private void DisplayBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                this.Value += IncrememtAmount;
            }
            if (e.Key == Key.Down)
            {
                this.Value -= IncrememtAmount;
            }

        }

        private void DisplayBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A lone negative sign is left alone so the user can go on typing a negative number
            // without the text being reset.
            if (DisplayBox.Text.Length == 1 && DisplayBox.Text.Substring(0, 1).Equals(NumberFormatInfo.CurrentInfo.NegativeSign)) return;
            if (DisplayBox.Text != string.Empty)
            {
                try
                {
                    double i = Convert.ToDouble(DisplayBox.Text);

                    // The button states follow the typed number even when it lies outside the
                    // range and is not committed.
                    if (i >= UpperRange) UpButton.IsEnabled = false;
                    else UpButton.IsEnabled = true;

                    if (i <= LowerRange) DownButton.IsEnabled = false;
                    else DownButton.IsEnabled = true;

                    // Out-of-range text is not committed and raises no ValueChanged.
                    // DisplayBox_LostFocus corrects it later.
                    if ((i <= UpperRange) && (i >= LowerRange))
                    {
                        // An in-range number above the top step is snapped down. With 0 to 10 and
                        // step 3, typing 10 becomes 9.
                        if (i > UpperRange - (UpperRange - LowerRange) % IncrememtAmount)
                        {
                            

                            i = UpperRange - (UpperRange - LowerRange) % IncrememtAmount;
                            // Rewriting the text re-enters this handler, which commits the snapped
                            // value and raises ValueChanged once.
                            DisplayBox.Text = i.ToString();
                            return;
                        }
                        // Setting Value writes the same text back, which raises no new
                        // TextChanged. Numbers between steps are committed as typed.
                        this.Value = i;
                        ValueChanged(this, i);
                    }
                }
                catch (Exception)
                {
                    // Assigning the current value raises no property change, so Value stays as it
                    // was.
                    this.Value = Value;
                }
            }
            else
            {
                // Empty text resets both Value and the text to LowerRange. The text assignment
                // re-enters this handler with a number.
                this.Value = LowerRange;
                DisplayBox.Text = LowerRange.ToString();
                ValueChanged(this, LowerRange);
            }
        }

        /// <summary>
        /// The resource name is the assembly name followed by path, for example ".up.png".
        /// </summary>
        System.Windows.Media.Imaging.BitmapSource GetImage(string path)
        {
            var assembly = Assembly.GetExecutingAssembly();
            using (var stream = assembly.GetManifestResourceStream(assembly.GetName().Name + path))
            {

                //Get the Bitmap from the stream as the ImageSource

                try
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = stream;
                    // Decodes at EndInit, before the using block disposes the stream.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.EndInit();

                    return image;
                }
                catch (Exception)
                {
                    // A missing or undecodable resource ends here, leaving the button without an
                    // image.
                    return null;
                }

            }
        }

        /// <summary>
        /// A transparent 16 by 10 button in the top row of the button grid. Being a RepeatButton,
        /// it raises Click repeatedly while held down.
        /// </summary>
        void CreateUpButton()
        {
            UpButton = new RepeatButton();
            UpButton.Width = 16;
            UpButton.Height = 10;
            UpButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            UpButton.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            UpButton.Padding = new Thickness(0, 0, 0, 0);
            UpButton.BorderBrush = System.Windows.Media.Brushes.Transparent;
            UpButton.Background = System.Windows.Media.Brushes.Transparent;
            UpButton.BorderThickness = new Thickness(0, 0, 0, 0);
            UpButton.SetValue(Grid.RowProperty, 0);

            Image image = new Image();
            image.Margin = new Thickness(0, 0, 0, 0);
            image.Width = 10;
            image.Height = 6;
            image.Source = GetImage(".up.png");

            image.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            image.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            image.FocusVisualStyle = null;
            UpButton.Content = image;


            UpButton.Click += UpButton_Click;

        }

        /// <summary>
        /// Mirrors CreateUpButton but sits in the bottom row and steps Value down.
        /// </summary>
        void CreateDownButton()
        {
            DownButton = new RepeatButton();
            DownButton.Width = 16;
            DownButton.Height = 10;
            DownButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            DownButton.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            DownButton.Padding = new Thickness(0, 0, 0, 0);
            DownButton.BorderBrush = System.Windows.Media.Brushes.Transparent;
            DownButton.Background = System.Windows.Media.Brushes.Transparent;//otherwise it will use buttons default brush which will be lightgrey.
            DownButton.BorderThickness = new Thickness(0, 0, 0, 0);

            Image image = new Image();
            image.Margin = new Thickness(0, 0, 0, 0);
            image.Width = 10;
            image.Height = 6;
            image.Source = GetImage(".down.png");
            image.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            image.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            image.FocusVisualStyle = null;
            DownButton.Content = image;

            DownButton.SetValue(Grid.RowProperty, 1);


            DownButton.Click += DownButton_Click;

        }

        /// <summary>
        /// Each button must be created before it is added, since the fields are null until then.
        /// </summary>
        void BuildSpinnerButtons(Grid ButtonContainer)
        {
            //Up Button
            CreateUpButton();
            ButtonContainer.Children.Add(UpButton);

            //Down Button
            CreateDownButton();
            ButtonContainer.Children.Add(DownButton);

        }

        /// <summary>
        /// Going below LowerRange is clamped by the Value callback. With LowerRange 0 and step 3, 0
        /// - 3 becomes 0.
        /// </summary>
        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            this.Value = this.Value - IncrememtAmount;
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // Going past UpperRange is clamped back to the top step. With 0 to 10 and step 3, 9 +
            // 3 = 12 returns to 9.
            this.Value = this.Value + IncrememtAmount;
        }

        /// <summary>
        /// Adds a grid to column 1 with two equal star rows for the up and down buttons. The grid
        /// is returned so the buttons can be placed in it.
        /// </summary>
        Grid BuildButtonGrid()
        {
            Grid spinnerButtonsGrid = new Grid();
            spinnerButtonsGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            spinnerButtonsGrid.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            spinnerButtonsGrid.Width = double.NaN;
            spinnerButtonsGrid.Height = double.NaN;
            spinnerButtonsGrid.SetValue(Grid.ColumnProperty, 1);

            RowDefinition row1 = new RowDefinition();
            row1.Height = new GridLength(0.5, GridUnitType.Star);

            RowDefinition row2 = new RowDefinition();
            row2.Height = new GridLength(0.5, GridUnitType.Star);

            spinnerButtonsGrid.RowDefinitions.Add(row1);
            spinnerButtonsGrid.RowDefinitions.Add(row2);
            this.Children.Add(spinnerButtonsGrid);

            return spinnerButtonsGrid;
        }

        /// <summary>
        /// Two default columns, so they share the width equally. Column 0 holds the text box and
        /// column 1 holds the buttons.
        /// </summary>
        void AddDefinitions()
        {

            ColumnDefinition col1 = new ColumnDefinition();
            this.ColumnDefinitions.Add(col1);


            ColumnDefinition col2 = new ColumnDefinition();
            this.ColumnDefinitions.Add(col2);
        }


    }
}
