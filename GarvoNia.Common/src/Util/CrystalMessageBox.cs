/*
 * The constructor builds the dialog in code: an optional system icon, a text label that wraps, and
 * a row of buttons chosen from MessageBoxButtons, with the client area sized around them. Each
 * button carries a DialogResult, so clicking it closes the modal form with that result. The static
 * Show overloads build a box, move it over parentBounds when given, show it modally and dispose of
 * it. The ref overload publishes the instance while it is shown and clears the caller's variable
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GarvoNia.Common.Util
{
    /// <summary>
    /// A message box in the program's own look. Show returns the DialogResult of the button the
    /// user picked, as MessageBox.Show does; the overloads taking a ref hand the live box to the
    /// caller while it is shown so the caller can close it, and the one taking a Rectangle centres
    /// the box on it.
    /// </summary>
    public class CrystalMessageBox : Form
    {
        /// <summary>
        /// kMargin is the pixel gap around and between the parts.
        /// </summary>
        private const int kMargin = 12;
        /// <summary>
        /// kMaxTextWidth is the width at which the text wraps.
        /// </summary>
        private const int kMaxTextWidth = 400;

        public CrystalMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Layout is suspended while the controls are added, and resumed with PerformLayout at
            // the end of the constructor.
            SuspendLayout();
            Text = caption ?? string.Empty;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            AutoScaleMode = AutoScaleMode.Font;

            int left = kMargin;
            Icon image = IconFor(icon);
            if (image != null)
            {
                PictureBox picture = new PictureBox();
                picture.Image = image.ToBitmap();
                picture.Size = new Size(32, 32);
                picture.Location = new Point(kMargin, kMargin);
                Controls.Add(picture);
                // With an icon, the text starts at 12 + 32 + 12 = 56 pixels. Without one, it
                // starts at 12.
                left += 32 + kMargin;
            }

            Label label = new Label();
            label.AutoSize = true;
            // A height of 0 in MaximumSize leaves the height free, so long text wraps at 400
            // pixels and grows downward.
            label.MaximumSize = new Size(kMaxTextWidth, 0);
            label.Text = text ?? string.Empty;
            label.Location = new Point(left, kMargin);
            Controls.Add(label);
            // The label is measured with the same width limit, so textSize matches the wrapped
            // text.
            Size textSize = label.GetPreferredSize(new Size(kMaxTextWidth, 0));

            FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
            buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            buttonPanel.AutoSize = true;
            buttonPanel.WrapContents = false;
            List<Button> added = new List<Button>();
            foreach (KeyValuePair<string, DialogResult> choice in ChoicesFor(buttons))
            {
                Button button = new Button();
                button.Text = choice.Key;
                // Giving the button a DialogResult makes a click close the modal form and return
                // that value.
                button.DialogResult = choice.Value;
                button.Size = new Size(75, 23);
                added.Add(button);
            }
            // The panel lays out right to left, so the first choice is added last to stand leftmost.
            for (int i = added.Count - 1; i >= 0; i--)
                buttonPanel.Controls.Add(added[i]);
            AcceptButton = added[0];
            // Esc maps to the first Cancel or No button, otherwise to the first button. YesNo maps
            // Esc to No, and AbortRetryIgnore, which has neither, maps it to Abort.
            CancelButton = added.Find(b => b.DialogResult == DialogResult.Cancel || b.DialogResult == DialogResult.No) ?? added[0];
            Controls.Add(buttonPanel);

            Size panelSize = buttonPanel.GetPreferredSize(Size.Empty);
            // The content height is whichever is taller, the text or the 32-pixel icon.
            int contentHeight = Math.Max(textSize.Height, image != null ? 32 : 0);
            // The width fits the text row or the button row, whichever is wider. With an icon and
            // 300-pixel text, the text row needs 56 + 300 + 12 = 368.
            int width = Math.Max(left + textSize.Width + kMargin, panelSize.Width + 2 * kMargin);
            // The buttons are right-aligned one margin from the edge and sit one margin below the
            // content.
            buttonPanel.Location = new Point(width - kMargin - panelSize.Width, kMargin * 2 + contentHeight);
            // The client area is at least 200 pixels wide and ends one margin below the buttons.
            ClientSize = new Size(Math.Max(width, 200), buttonPanel.Bottom + kMargin);
            ResumeLayout(false);
            PerformLayout();
        }

        private static Icon IconFor(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error:
                    return SystemIcons.Error;
                case MessageBoxIcon.Question:
                    return SystemIcons.Question;
                case MessageBoxIcon.Warning:
                    return SystemIcons.Warning;
                case MessageBoxIcon.Information:
                    return SystemIcons.Information;
            }
            // MessageBoxIcon.None yields no picture, so the text then starts at the margin.
            return null;
        }

        private static List<KeyValuePair<string, DialogResult>> ChoicesFor(MessageBoxButtons buttons)
        {
            List<KeyValuePair<string, DialogResult>> choices = new List<KeyValuePair<string, DialogResult>>();
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    choices.Add(new KeyValuePair<string, DialogResult>("OK", DialogResult.OK));
                    choices.Add(new KeyValuePair<string, DialogResult>("Cancel", DialogResult.Cancel));
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    choices.Add(new KeyValuePair<string, DialogResult>("&Abort", DialogResult.Abort));
                    choices.Add(new KeyValuePair<string, DialogResult>("&Retry", DialogResult.Retry));
                    choices.Add(new KeyValuePair<string, DialogResult>("&Ignore", DialogResult.Ignore));
                    break;
                case MessageBoxButtons.YesNoCancel:
                    choices.Add(new KeyValuePair<string, DialogResult>("&Yes", DialogResult.Yes));
                    choices.Add(new KeyValuePair<string, DialogResult>("&No", DialogResult.No));
                    choices.Add(new KeyValuePair<string, DialogResult>("Cancel", DialogResult.Cancel));
                    break;
                case MessageBoxButtons.YesNo:
                    choices.Add(new KeyValuePair<string, DialogResult>("&Yes", DialogResult.Yes));
                    choices.Add(new KeyValuePair<string, DialogResult>("&No", DialogResult.No));
                    break;
                case MessageBoxButtons.RetryCancel:
                    choices.Add(new KeyValuePair<string, DialogResult>("&Retry", DialogResult.Retry));
                    choices.Add(new KeyValuePair<string, DialogResult>("Cancel", DialogResult.Cancel));
                    break;
                // This branch covers MessageBoxButtons.OK and any value not listed above.
                default:
                    choices.Add(new KeyValuePair<string, DialogResult>("OK", DialogResult.OK));
                    break;
            }
            return choices;
        }

        public static DialogResult Show(string text)
        {
            return Show(text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return Show(text, caption, buttons, MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(text, caption, buttons, icon, null);
        }

        /// <summary>
        /// Centres the box on parentBounds when given, else on the screen.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, Rectangle? parentBounds)
        {
            // A form shown with ShowDialog is hidden, not disposed, when it closes, so the using
            // block releases it once a result is returned.
            using (CrystalMessageBox box = new CrystalMessageBox(text, caption, buttons, icon))
            {
                if (parentBounds.HasValue)
                {
                    Rectangle bounds = parentBounds.Value;
                    box.StartPosition = FormStartPosition.Manual;
                    // The box is centred on the given bounds. A left edge of 100 and a width of
                    // 800, with a 400-wide box, give x = 100 + (800 − 400) / 2 = 300.
                    box.Location = new Point(bounds.Left + (bounds.Width - box.Width) / 2, bounds.Top + (bounds.Height - box.Height) / 2);
                }
                return box.ShowDialog();
            }
        }

        public static DialogResult Show(ref CrystalMessageBox box, string text)
        {
            return Show(ref box, text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// box holds the shown box until the user closes it, then null.
        /// </summary>
        public static DialogResult Show(ref CrystalMessageBox box, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // box is a ref, so the caller's variable holds the instance before ShowDialog starts
            // blocking. Other code, such as a handler running on the UI thread, can then close it.
            CrystalMessageBox shown = new CrystalMessageBox(text, caption, buttons, icon);
            box = shown;
            try
            {
                return shown.ShowDialog();
            }
            finally
            {
                // The finally block disposes of the box and clears the reference even if
                // ShowDialog throws, so the caller never holds a disposed box.
                shown.Dispose();
                box = null;
            }
        }
    }
}
