// Stand-in for EJiang.CustomControlLibrary's EJiangMessageBox (outside library): shows a real WPF MessageBox and returns the user's answer.
using System.Linq;
using System.Windows;

namespace EJiang.CustomControlLibrary
{
    public enum EJiangMessageBoxButton
    {
        OK,
        OKCancel,
        YesNo
    }

    public enum EJiangMessageBoxImage
    {
        None,
        Alarm,
        Information,
        Question
    }

    public enum EJiangMessageBoxResult
    {
        None,
        OK,
        Yes
    }

    public static class EJiangMessageBox
    {
        public static EJiangMessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, EJiangMessageBoxButton.OK, EJiangMessageBoxImage.None);
        }

        public static EJiangMessageBoxResult Show(string messageBoxText, string caption, EJiangMessageBoxButton button, EJiangMessageBoxImage icon)
        {
            // Callers show messages from worker tasks too; the box is shown on the UI thread, over the active window.
            Application app = Application.Current;
            if (app != null && !app.Dispatcher.CheckAccess())
            {
                return app.Dispatcher.Invoke(() => Show(messageBoxText, caption, button, icon));
            }
            MessageBoxButton wpfButton = button == EJiangMessageBoxButton.OKCancel ? MessageBoxButton.OKCancel
                : button == EJiangMessageBoxButton.YesNo ? MessageBoxButton.YesNo : MessageBoxButton.OK;
            MessageBoxImage wpfImage = icon == EJiangMessageBoxImage.Alarm ? MessageBoxImage.Warning
                : icon == EJiangMessageBoxImage.Information ? MessageBoxImage.Information
                : icon == EJiangMessageBoxImage.Question ? MessageBoxImage.Question : MessageBoxImage.None;
            Window owner = app != null ? app.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) : null;
            MessageBoxResult result = owner != null
                ? MessageBox.Show(owner, messageBoxText, caption ?? string.Empty, wpfButton, wpfImage)
                : MessageBox.Show(messageBoxText, caption ?? string.Empty, wpfButton, wpfImage);
            // Callers only test for OK and Yes; Cancel, No and a closed box give None.
            return result == MessageBoxResult.OK ? EJiangMessageBoxResult.OK
                : result == MessageBoxResult.Yes ? EJiangMessageBoxResult.Yes : EJiangMessageBoxResult.None;
        }
    }
}
