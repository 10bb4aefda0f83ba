/*
 * Runs a modal dialog that lets the user set, clear or reset a four-digit code, then hands the
 * result back through Password. The constructor stores the serial, the admin code and the current
 * code, and Load enables controls from them. Each button handler either checks the boxes or opens
 * the reset dialog, then writes _Password and sets DialogResult, which closes the form. A value of
 * 0 means no code is set; a packed four-digit entry can never be 0 because every digit byte is at
 * least 0x30. Validation failures travel as BadPasswordException, which names the box to refocus.
 */
using System;
using System.Windows.Forms;
using GarvoNia.Common.Util;

namespace GarvoNia.sytaZo.PluginConfig
{
    public partial class ChangePassword : Form
    {
        #region Member Variables

        private String _SerialNumber;
        /// <summary>
        /// Code the old-password box must match; 0 skips that check and disables both the old box
        /// and the forgot button.
        /// </summary>
        private UInt32 _AdminPassword;
        /// <summary>
        /// Starts as the current code and changes only on a successful OK, remove or reset; callers
        /// read it through Password after ShowDialog returns.
        /// </summary>
        private UInt32 _Password;

        #endregion


        #region Construct/Destruct

        public ChangePassword(String strSerial, UInt32 adminPassword, UInt32 password)
        {
            this._SerialNumber = strSerial;
            this._AdminPassword = adminPassword;
            this._Password = password;
            InitializeComponent();
        }

        public UInt32 Password
        {
            get { return _Password; }
        }
        #endregion


        #region Private Methods

        private void _btnRemovePassword_Click(object sender, EventArgs e)
        {
            try
            {
                // If no password exists, any password entered is ok
                if (_AdminPassword == 0)
                {
                    this._Password = 0;
                    DialogResult = DialogResult.OK;

                }
                else
                {
                    // Reached only when an admin code exists; a malformed entry throws
                    // BadPasswordException before the comparison is made.
                    UInt32 oldPassword = ConvertToPassword(this._tbOldPassword);


                    if (oldPassword == _AdminPassword)
                    {
                        this._Password = 0;
                        DialogResult = DialogResult.OK;
                        CrystalMessageBox.Show(PluginConfig.Properties.Resources.PasswordRemoved, "CrystalControl", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    else
                        CrystalMessageBox.Show(PluginConfig.Properties.Resources.OldPasswordDoesNotMatch, "CrystalControl", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (BadPasswordException bpex)
            {
                CrystalMessageBox.Show(bpex.Message);
                bpex.OffendingPassword.Focus();
                bpex.OffendingPassword.SelectAll();
            }
            catch (Exception ex)
            {
                // Any other failure is only traced, so the dialog stays open and _Password keeps
                // its previous value.
                System.Diagnostics.Trace.TraceError(ex.Message);
            }
        }

        private void _btnForgotPassword_Click(object sender, EventArgs e)
        {
            // _SerialNumber must parse as an unsigned decimal integer, otherwise Convert throws
            // and nothing in this handler catches it.
            ForgotPassword forgotPasswordDialog = new ForgotPassword(Convert.ToUInt32(_SerialNumber));
            forgotPasswordDialog.Owner = this;

            if (DialogResult.OK == forgotPasswordDialog.ShowDialog())
            {
                this._Password = 0;
                // Ignore rather than OK lets the caller tell a reset from a change or a removal,
                // even though Password is 0 after either kind of removal.
                DialogResult = DialogResult.Ignore;
                CrystalMessageBox.Show(PluginConfig.Properties.Resources.PasswordRemoved, "CrystalControl", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            forgotPasswordDialog.Dispose();
        }

        private void _btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Editing Password

                UInt32 oldPassword = 0;
                // The old box is disabled in Load when there is no admin code; oldPassword then
                // stays 0.
                if (this._tbOldPassword.Enabled)
                {
                    oldPassword = ConvertToPassword(this._tbOldPassword);
                }

                // Both new boxes are converted before the old code is compared, so a format error
                // in them is reported ahead of a wrong old code.
                UInt32 newPassword = ConvertToPassword(this._tbNewPassword);
                UInt32 newPasswordConfirm = ConvertToPassword(this._tbConfirmNewPassword);

                if ((this._AdminPassword != 0) &&  (oldPassword != this._AdminPassword))
                    throw new BadPasswordException(PluginConfig.Properties.Resources.OldPasswordDoesNotMatch, this._tbOldPassword);

                // On a mismatch, focus goes to the new-password box, not the confirmation box.
                if (newPassword != newPasswordConfirm)
                    throw new BadPasswordException(PluginConfig.Properties.Resources.PasswordsDoNotMatch, this._tbNewPassword);

                // Save the password
                this._Password = newPassword;
                DialogResult = DialogResult.OK;

                CrystalMessageBox.Show(PluginConfig.Properties.Resources.PasswordChanged, "CrystalControl", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);


                
            }
            catch (BadPasswordException bpex)
            {
                CrystalMessageBox.Show(bpex.Message);
                bpex.OffendingPassword.Focus();
                bpex.OffendingPassword.SelectAll();
            }


        }

        /// <summary>
        /// Packs four digit characters into one value, first character in the highest byte: "1234"
        /// gives 0x31 &lt;&lt; 24 | 0x32 &lt;&lt; 16 | 0x33 &lt;&lt; 8 | 0x34 = 0x31323334. Leading
        /// zeros keep their place, so "0012" is a valid code while "12" is rejected for length.
        /// </summary>
        private UInt32 ConvertToPassword(TextBox tbPassword)
        {
            UInt32 password = 0;
            if (tbPassword.Text.Length != 4)
                throw new BadPasswordException(PluginConfig.Properties.Resources.Enter4DigitCode, tbPassword);

            for (int i = 0; i < 4; i++)
            {
                if (!Char.IsDigit(tbPassword.Text[i]))
                    throw new BadPasswordException(PluginConfig.Properties.Resources.Enter4DigitCode, tbPassword);

                password |= (Convert.ToUInt32(tbPassword.Text[i]) << (24 - i * 8));
            }

            return password;
        }

        private void ChangePassword_Load(object sender, EventArgs e)
        {
            if (this._AdminPassword == 0)
            {
                this._lblOldPassword.Enabled = false;
                this._tbOldPassword.Enabled = false;

                // move focus to the new password box
                this._tbNewPassword.Focus();
            }

            // Removal is offered only when a code is currently set.
            this._btnRemovePassword.Enabled = this._Password != 0;

            this._btnForgotPassword.Enabled = this._AdminPassword != 0;
        }
        #endregion


        /// <summary>
        /// Carries the box that failed so both catch blocks can focus it and select its text for
        /// retyping.
        /// </summary>
        private class BadPasswordException : Exception
        {
            public TextBox OffendingPassword;
            public BadPasswordException(string message, TextBox tbOffending) : base(message)
            {
                this.OffendingPassword = tbOffending;
            }
        }
    }
}
