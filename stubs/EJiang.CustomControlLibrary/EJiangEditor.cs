// Stand-in for EJiang.CustomControlLibrary's EJiangEditor (outside library): a RichTextBox whose content is read and written as RTF.
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace EJiang.CustomControlLibrary
{
    public class EJiangEditor : RichTextBox
    {
        /// <summary>The whole document as RTF; setting null or empty clears it, plain text is loaded as text.</summary>
        public string RtfText
        {
            get
            {
                TextRange range = new TextRange(Document.ContentStart, Document.ContentEnd);
                using (MemoryStream stream = new MemoryStream())
                {
                    range.Save(stream, DataFormats.Rtf);
                    return Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            set
            {
                Document.Blocks.Clear();
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                TextRange range = new TextRange(Document.ContentStart, Document.ContentEnd);
                if (value.TrimStart().StartsWith("{\\rtf"))
                {
                    using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(value)))
                    {
                        range.Load(stream, DataFormats.Rtf);
                    }
                }
                else
                {
                    range.Text = value;
                }
            }
        }

        /// <summary>The whole document's text range (callers read .Text to see whether the editor is blank).</summary>
        public TextRange TextSelection
        {
            get { return new TextRange(Document.ContentStart, Document.ContentEnd); }
        }
    }
}
