/*
 * Static helpers that display the program's own message windows. Each overload creates a window,
 * fills in its text, title, button set, icon and default-button style, shows it, and returns the
 * window's Result once the modal dialog closes. The overloads without an owner create and show the
 * window through the application dispatcher. The overload that takes a parent and a caption works
 * on the caller's thread, sets the owner and reactivates the parent afterwards. The two-argument
 * overload with a parent shows a non-modal notification and returns nothing.
 */
using System;
using System.Windows;

namespace Growing.AuthorwareCenter.Controls
{
    public class GrowingMessageBox
    {
        /// <summary>
        /// Shows a non-modal notification owned by parent and returns as soon as the window is
        /// displayed, without waiting for it to close or reporting any result.
        /// </summary>
        public static void Show(Window parent, string cmessageBoxText)
        {
            GrowingNotifyMessageWindow window = new GrowingNotifyMessageWindow();
            window.Owner = parent;
            window.MessageBoxText = cmessageBoxText;
            window.Show();
            // The handler runs when the notification later closes and hands focus back to the
            // owning window.
            window.Closed += (sender, e) => parent.Activate();
        }
        /// <summary>
        /// Simplest dialog: text and title with only the OK button made visible; no icon or
        /// default-button style is set.
        /// </summary>
        public static GrowingMessageBoxResult Show(string cmessageBoxText, string caption)
        {
            GrowingMessageBoxWindow window = null;
            // Dispatcher.Invoke runs the delegate synchronously on the application's dispatcher
            // thread and blocks until it finishes, so window is assigned before the next line
            // reads it.
            Application.Current.Dispatcher.Invoke(new Action(()=> { window = new GrowingMessageBoxWindow(); }));
            window.MessageBoxText = cmessageBoxText;
            window.MessageBoxTitle = caption;
            window.OKButtonVisibility = Visibility.Visible;
            // ShowDialog is modal, and Invoke waits for it, so this call returns only after the
            // user closes the dialog; Result is therefore final when it is read below.
            Application.Current.Dispatcher.Invoke(new Action(() => { window.ShowDialog(); }));
           
            return window.Result;
        }
        /// <summary>
        /// Same flow as the caption overload, but no title is assigned and the visible buttons
        /// depend on the requested button set.
        /// </summary>
        public static GrowingMessageBoxResult Show(string cmessageBoxText, GrowingMessageBoxButton GrowingMessageBoxButton)
        {
            GrowingMessageBoxWindow window = null;
            Application.Current.Dispatcher.Invoke(new Action(()=> { window = new GrowingMessageBoxWindow(); }));
            window.MessageBoxText = cmessageBoxText;
            // Only the buttons named by the case are set to Visible; buttons not listed keep
            // whatever visibility the window gives them. For example, OKCancel makes OK and Cancel
            // visible and leaves Yes and No untouched.
            switch (GrowingMessageBoxButton)
            {
                case GrowingMessageBoxButton.OK:
                    window.OKButtonVisibility = Visibility.Visible;
                    break;
                case GrowingMessageBoxButton.OKCancel:
                    window.OKButtonVisibility = Visibility.Visible;
                    window.CancelButtonVisibility = Visibility.Visible;
                    break;
                case GrowingMessageBoxButton.YesNO:
                    window.YesButtonVisibility = Visibility.Visible;
                    window.NoButtonVisibility = Visibility.Visible;
                    break;
                case GrowingMessageBoxButton.YesNoCancel:
                    window.YesButtonVisibility = Visibility.Visible;
                    window.NoButtonVisibility = Visibility.Visible;
                    window.CancelButtonVisibility = Visibility.Visible;
                    break;
                // Any value not matched above still gets an OK button, so the dialog always has a
                // visible button that this code sets.
                default:
                    window.OKButtonVisibility = Visibility.Visible;
                    break;
            }
            Application.Current.Dispatcher.Invoke(new Action(() => { window.ShowDialog(); }));
            return window.Result;
        }
        /// <summary>
        /// Combines a title with a chosen button set; otherwise identical to the previous overload,
        /// including creation and display through the dispatcher.
        /// </summary>
        public static GrowingMessageBoxResult Show(string cmessageBoxText, string caption, GrowingMessageBoxButton GrowingMessageBoxButton)
        {
            GrowingMessageBoxWindow window = null;
            Application.Current.Dispatcher.Invoke(new Action(()=> { window = new GrowingMessageBoxWindow(); }));
            window.MessageBoxText = cmessageBoxText;
            window.MessageBoxTitle = caption;
            switch (GrowingMessageBoxButton)
            {
                case GrowingMessageBoxButton.OK:
                    window.OKButtonVisibility = Visibility.Visible;
                    break;
                case GrowingMessageBoxButton.OKCancel:
                    window.OKButtonVisibility = Visibility.Visible;
                    window.CancelButtonVisibility = Visibility.Visible;
                    break;
                case GrowingMessageBoxButton.YesNO:
                    window.YesButtonVisibility = Visibility.Visible;
                    window.NoButtonVisibility = Visibility.Visible;
                    break;
                case GrowingMessageBoxButton.YesNoCancel:
                    window.YesButtonVisibility = Visibility.Visible;
                    window.NoButtonVisibility = Visibility.Visible;
                    window.CancelButtonVisibility = Visibility.Visible;
                    break;
                default:
                    window.OKButtonVisibility = Visibility.Visible;
                    break;
            }

            // Blocks until the modal dialog closes, so the returned Result reflects the user's
            // choice.
            Application.Current.Dispatcher.Invoke(new Action(() => { window.ShowDialog(); }));
           
            return window.Result;
        }

        /// <summary>
        /// Unlike the other modal overloads, this one builds and shows the window directly on the
        /// caller's thread and sets parent as its owner. parent must be non-null, since Activate is
        /// called on it after the dialog closes.
        /// </summary>
        public static GrowingMessageBoxResult Show(Window parent, string cmessageBoxText, string caption, GrowingMessageBoxButton GrowingMessageBoxButton, GrowingMessageBoxImage GrowingMessageBoxImage)
        {
            GrowingMessageBoxWindow window = new GrowingMessageBoxWindow();
            window.MessageBoxText = cmessageBoxText;
            window.MessageBoxTitle = caption;
            window.Owner = parent;
            switch (GrowingMessageBoxButton)
            {
                case GrowingMessageBoxButton.OK:
                    window.OKButtonVisibility = Visibility.Visible;
                    break;
                case GrowingMessageBoxButton.OKCancel:
                    window.OKButtonVisibility = Visibility.Visible;
                    window.CancelButtonVisibility = Visibility.Visible;
                    break;
                case GrowingMessageBoxButton.YesNO:
                    window.YesButtonVisibility = Visibility.Visible;
                    window.NoButtonVisibility = Visibility.Visible;
                    break;
                case GrowingMessageBoxButton.YesNoCancel:
                    window.YesButtonVisibility = Visibility.Visible;
                    window.NoButtonVisibility = Visibility.Visible;
                    window.CancelButtonVisibility = Visibility.Visible;
                    break;
                default:
                    window.OKButtonVisibility = Visibility.Visible;
                    break;
            }
            // Maps the icon choice to a pack URI for an image resource in this assembly. None and
            // any unlisted value leave ImagePath unset, so the window keeps its own default.
            switch (GrowingMessageBoxImage)
            {
                case GrowingMessageBoxImage.Error:
                    window.ImagePath = @"/Growing.AuthorwareCenter;component/Themes/Images/2-38.png";
                    break;
                case GrowingMessageBoxImage.Question:
                    window.ImagePath = @"/Growing.AuthorwareCenter;component/Themes/Images/2-36.png";
                    break;
                case GrowingMessageBoxImage.Warning:
                    window.ImagePath = @"/Growing.AuthorwareCenter;component/Themes/Images/2-37.png";
                    break;
                case GrowingMessageBoxImage.None:
                    break;
            }
            // ShowDialog blocks here until the user closes the dialog.
            window.ShowDialog();
          
            // Returns focus to the owning window once the dialog has closed.
            parent.Activate();
            return window.Result;
        }

        /// <summary>
        /// Fullest ownerless overload. It applies the button set, the icon and the default-button
        /// highlight, then shows the dialog through the dispatcher.
        /// </summary>
        public static GrowingMessageBoxResult Show(string cmessageBoxText, string caption, GrowingMessageBoxButton GrowingMessageBoxButton, GrowingMessageBoxImage GrowingMessageBoxImage, GrowingMessageBoxDefaultButton GrowingMessageBoxDefaultButton)
        {
            GrowingMessageBoxWindow window = null;
            Application.Current.Dispatcher.Invoke(new Action(()=> { window = new GrowingMessageBoxWindow();}));
            window.MessageBoxText = cmessageBoxText;
            window.MessageBoxTitle = caption;
            switch (GrowingMessageBoxButton)
            {
                case GrowingMessageBoxButton.OK:
                    window.OKButtonVisibility = Visibility.Visible;
                    break;
                case GrowingMessageBoxButton.OKCancel:
                    window.OKButtonVisibility = Visibility.Visible;
                    window.CancelButtonVisibility = Visibility.Visible;
                    break;
                case GrowingMessageBoxButton.YesNO:
                    window.YesButtonVisibility = Visibility.Visible;
                    window.NoButtonVisibility = Visibility.Visible;
                    break;
                case GrowingMessageBoxButton.YesNoCancel:
                    window.YesButtonVisibility = Visibility.Visible;
                    window.NoButtonVisibility = Visibility.Visible;
                    window.CancelButtonVisibility = Visibility.Visible;
                    break;
                default:
                    window.OKButtonVisibility = Visibility.Visible;
                    break;
            }
            // Uses the same icon mapping as the parent overload. None leaves ImagePath unset.
            switch (GrowingMessageBoxImage)
            {
                case GrowingMessageBoxImage.Error:
                    window.ImagePath = @"/Growing.AuthorwareCenter;component/Themes/Images/2-38.png";
                    break;
                case GrowingMessageBoxImage.Question:
                    window.ImagePath = @"/Growing.AuthorwareCenter;component/Themes/Images/2-36.png";
                    break;
                case GrowingMessageBoxImage.Warning:
                    window.ImagePath = @"/Growing.AuthorwareCenter;component/Themes/Images/2-37.png";
                    break;
                case GrowingMessageBoxImage.None:
                    break;
            }
            // Exactly one of the four buttons gets NormalButtonStyle and the other three get
            // NotNormalButtonStyle. For example, Yes marks the Yes button and sets OK, Cancel and
            // No to NotNormal. The style is applied whether or not that button was made visible
            // above.
            switch (GrowingMessageBoxDefaultButton)
            {
                case GrowingMessageBoxDefaultButton.OK:
                    window.OKButtonStyle = ButtonStyle.NormalButtonStyle;
                    window.CancelButtonStyle = ButtonStyle.NotNormalButtonStyle;
                    window.YesButtonStyle = ButtonStyle.NotNormalButtonStyle;
                    window.NoButtonStyle = ButtonStyle.NotNormalButtonStyle;
                    break;
                case GrowingMessageBoxDefaultButton.Cancel:
                    window.OKButtonStyle = ButtonStyle.NotNormalButtonStyle;
                    window.CancelButtonStyle = ButtonStyle.NormalButtonStyle;
                    window.YesButtonStyle = ButtonStyle.NotNormalButtonStyle;
                    window.NoButtonStyle = ButtonStyle.NotNormalButtonStyle;
                    break;
                case GrowingMessageBoxDefaultButton.Yes:
                    window.OKButtonStyle = ButtonStyle.NotNormalButtonStyle;
                    window.CancelButtonStyle = ButtonStyle.NotNormalButtonStyle;
                    window.YesButtonStyle = ButtonStyle.NormalButtonStyle;
                    window.NoButtonStyle = ButtonStyle.NotNormalButtonStyle;
                    break;
                case GrowingMessageBoxDefaultButton.No:
                    window.OKButtonStyle = ButtonStyle.NotNormalButtonStyle;
                    window.CancelButtonStyle = ButtonStyle.NotNormalButtonStyle;
                    window.YesButtonStyle = ButtonStyle.NotNormalButtonStyle;
                    window.NoButtonStyle = ButtonStyle.NormalButtonStyle;
                    break;
                // None, like any value not listed, leaves all four button styles as the window set
                // them.
                case GrowingMessageBoxDefaultButton.None:
                    break;
               
            } 
            
            // As in the other ownerless overloads, Invoke waits for the modal dialog to close
            // before Result is returned.
            Application.Current.Dispatcher.Invoke(new Action(() => { window.ShowDialog(); }));
            return window.Result;
        }
    }
}
