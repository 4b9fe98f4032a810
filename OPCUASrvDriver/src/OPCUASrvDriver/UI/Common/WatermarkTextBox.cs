/*
 * Shows grey placeholder text in an empty text box. The watermark string is set as the box's own
 * text in grey while the box is empty and unfocused, and it is cleared when the box gains focus. A
 * flag is set on enter and cleared on leave, so the text-changed handler can also restore the
 * watermark outside editing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace OPCUASrvDriver.UI.Common
{
    public class WatermarkTextBox : TextBox
    {
        private string _watermark = string.Empty;

        public string WaterMark
        {
            get
            {
                return _watermark;
            }
            set
            {
                _watermark = value;
            }
        }
        private Color _watermarkColor = SystemColors.GrayText;
        private Color TextColor;
        private bool _entered;
        public WatermarkTextBox()
        {
            // OnEnter restores the colour that is in effect at construction when it clears the
            // watermark.
            TextColor = ForeColor;
            Text = _watermark;
        }
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            _entered = false;
            if (Text == null || Text.Length == 0)
            {
                Text = _watermark;
                ForeColor = _watermarkColor;
            }
        }
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            _entered = true;
            // Text that exactly equals the watermark is treated as the placeholder and is cleared
            // on focus.
            if (Text == _watermark)
            {
                ForeColor = TextColor;
                Text = string.Empty;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Emptying the text while the box is not entered, not only on leave, puts the watermark
            // and its grey colour back.
            if (!_entered && (Text == null || Text.Length == 0))
            {
                Text = _watermark;
                ForeColor = _watermarkColor;
            }
        }
    }
}
