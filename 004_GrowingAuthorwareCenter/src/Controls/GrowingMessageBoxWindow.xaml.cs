/*
 * Backs a modal message box. The caller sets its text, title, icon path, which of the four buttons
 * are visible and which one gets the default look. The window is then shown and Result is read
 * back. Each property writes straight into a named XAML element, so the properties only work after
 * InitializeComponent has run in the constructor. Each button's click handler stores its matching
 * result before closing. Closing any other way leaves Result at None, and a left-button press
 * anywhere on the window drags it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Growing.AuthorwareCenter.Controls
{
    /// <summary>
    /// The modal prompt behind GrowingMessageBox.Show: text, title, icon, up to four buttons;
    /// Result holds the button picked (None when closed otherwise).
    /// </summary>
    public partial class GrowingMessageBoxWindow : Window
    {
        public GrowingMessageBoxWindow()
        {
            InitializeComponent();
            // DragMove throws InvalidOperationException when the left button is no longer down;
            // catching it keeps a quick click from crashing the dialog.
            this.MouseLeftButtonDown += (sender, e) => { try { DragMove(); } catch (InvalidOperationException) { } };
        }

        /// <summary>
        /// Starts at None (0), which is what a caller sees when the window was closed without a
        /// button.
        /// </summary>
        public GrowingMessageBoxResult Result { get; set; }

        public string MessageBoxText
        {
            get { return txtMessage.Text; }
            set { txtMessage.Text = value; }
        }

        public string MessageBoxTitle
        {
            get { return txtTitle.Text; }
            // Writes the same string to the in-window title text and to Window.Title, so both
            // always agree.
            set { txtTitle.Text = value; Title = value; }
        }

        public Visibility OKButtonVisibility
        {
            get { return btnOK.Visibility; }
            set { btnOK.Visibility = value; }
        }

        public Visibility CancelButtonVisibility
        {
            get { return btnCancel.Visibility; }
            set { btnCancel.Visibility = value; }
        }

        public Visibility YesButtonVisibility
        {
            get { return btnYes.Visibility; }
            set { btnYes.Visibility = value; }
        }

        public Visibility NoButtonVisibility
        {
            get { return btnNo.Visibility; }
            set { btnNo.Visibility = value; }
        }

        /// <summary>
        /// Keeps the string exactly as given, even when the image failed to load.
        /// </summary>
        private string imagePath;
        /// <summary>
        /// Pack path of the icon; empty hides it.
        /// </summary>
        public string ImagePath
        {
            get { return imagePath; }
            set
            {
                imagePath = value;
                try
                {
                    imgIcon.Source = string.IsNullOrEmpty(value) ? null : new BitmapImage(new Uri("pack://application:,,," + value));
                }
                catch (Exception)
                {
                    // A malformed path, or one whose load throws, leaves the dialog without an
                    // icon instead of failing.
                    imgIcon.Source = null;
                }
                // Collapsed, unlike Hidden, gives up the icon's layout space to the message text.
                imgIcon.Visibility = imgIcon.Source == null ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// All four fields start as NotNormalButtonStyle, but a button keeps its XAML look until
        /// the setter runs ApplyStyle.
        /// </summary>
        private ButtonStyle okButtonStyle = ButtonStyle.NotNormalButtonStyle;
        public ButtonStyle OKButtonStyle
        {
            get { return okButtonStyle; }
            set { okButtonStyle = value; ApplyStyle(btnOK, value); }
        }

        private ButtonStyle cancelButtonStyle = ButtonStyle.NotNormalButtonStyle;
        public ButtonStyle CancelButtonStyle
        {
            get { return cancelButtonStyle; }
            set { cancelButtonStyle = value; ApplyStyle(btnCancel, value); }
        }

        private ButtonStyle yesButtonStyle = ButtonStyle.NotNormalButtonStyle;
        public ButtonStyle YesButtonStyle
        {
            get { return yesButtonStyle; }
            set { yesButtonStyle = value; ApplyStyle(btnYes, value); }
        }

        private ButtonStyle noButtonStyle = ButtonStyle.NotNormalButtonStyle;
        public ButtonStyle NoButtonStyle
        {
            get { return noButtonStyle; }
            set { noButtonStyle = value; ApplyStyle(btnNo, value); }
        }

        /// <summary>
        /// The default button is bold and takes Enter.
        /// </summary>
        private static void ApplyStyle(Button button, ButtonStyle style)
        {
            button.FontWeight = style == ButtonStyle.NormalButtonStyle ? FontWeights.Bold : FontWeights.Normal;
            // IsDefault makes Enter click this button; setting NotNormalButtonStyle clears it
            // again.
            button.IsDefault = style == ButtonStyle.NormalButtonStyle;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Result = GrowingMessageBoxResult.OK;
            // Result is set before Close, so a caller reading it right after ShowDialog returns
            // sees the choice.
            Close();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            Result = GrowingMessageBoxResult.Yes;
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            Result = GrowingMessageBoxResult.No;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = GrowingMessageBoxResult.Cancel;
            Close();
        }
    }
}
