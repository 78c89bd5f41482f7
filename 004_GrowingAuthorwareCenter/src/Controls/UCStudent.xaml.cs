using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Growing.AuthorwareCenter.Controls
{
    /// <summary>
    /// A pupil's badge on the whiteboard: head picture and name. It can be dragged (then IsMove
    /// is set and the canvas no longer lines it up) and removed with its delete button.
    /// </summary>
    public partial class UCStudent : UserControl
    {
        public delegate void DeleteStudentHandler(object sender);
        public event DeleteStudentHandler DeleteStudent;

        private Point? dragStart;

        public UCStudent(string studentId, string studentName, string studentHeader)
        {
            InitializeComponent();
            StudentId = studentId;
            txtName.Text = studentName;
            imgHeader.GImageUrl = studentHeader;
            this.MouseLeftButtonDown += UCStudent_MouseLeftButtonDown;
            this.MouseMove += UCStudent_MouseMove;
            this.MouseLeftButtonUp += UCStudent_MouseLeftButtonUp;
        }

        public string StudentId { get; private set; }

        /// <summary>
        /// True once the badge was dragged by hand.
        /// </summary>
        public bool IsMove { get; set; }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (DeleteStudent != null)
            {
                DeleteStudent(this);
            }
        }

        private void UCStudent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var parent = Parent as UIElement;
            if (parent == null) return;
            dragStart = e.GetPosition(this);
            CaptureMouse();
            e.Handled = true;
        }

        private void UCStudent_MouseMove(object sender, MouseEventArgs e)
        {
            var parent = Parent as UIElement;
            if (!dragStart.HasValue || parent == null || e.LeftButton != MouseButtonState.Pressed) return;
            Point p = e.GetPosition(parent);
            InkCanvas.SetLeft(this, p.X - dragStart.Value.X);
            InkCanvas.SetTop(this, p.Y - dragStart.Value.Y);
            IsMove = true;
            e.Handled = true;
        }

        private void UCStudent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dragStart = null;
            ReleaseMouseCapture();
        }
    }
}
