using System.Windows;

namespace Quabetor.CoursewareLibPlugin.Views.Detail
{
    /// <summary>
    /// 详情窗口：内容有改动（IsChanged）且以 ShowDialog 打开时，关闭时以 DialogResult = true 交给打开者，打开者据此刷新列表
    /// </summary>
    public class ChangeReportingWindow : Window
    {
        /// <summary>
        /// 内容有改动
        /// </summary>
        public bool IsChanged { get; set; }

        /// <summary>
        /// 以 ShowDialog 打开
        /// </summary>
        private bool isDialog = false;

        public new bool? ShowDialog()
        {
            isDialog = true;
            return base.ShowDialog();
        }

        /// <summary>
        /// 关闭；模态打开且有改动时以 DialogResult = true 关闭
        /// </summary>
        public new void Close()
        {
            if (isDialog && IsChanged)
            {
                // 已经以 DialogResult 关闭（见 Hide）时不再设置
                if (IsVisible) DialogResult = true;
            }
            else
            {
                base.Close();
            }
        }

        /// <summary>
        /// 拖动关闭先 Hide 再 Close：Hide 会让 ShowDialog 以 false 返回，之后再设 DialogResult 会抛异常，
        /// 所以模态且有改动时在这里以 DialogResult = true 关闭
        /// </summary>
        public new void Hide()
        {
            if (isDialog && IsChanged) DialogResult = true;
            else base.Hide();
        }
    }
}
