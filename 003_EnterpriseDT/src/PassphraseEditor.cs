using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using EnterpriseDT.Net.Ftp;

/// <summary>
/// Modal editor for a client private key passphrase. It edits the value on a SecureFTPConnection or
/// on a FtpConnectionWrapper.
/// </summary>
internal class PassphraseEditor : UITypeEditor
{
    public PassphraseEditor()
    {
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context,
        IServiceProvider provider, object value)
    {
        // Any exception is shown in a message box, including a failed cast on the wrapper's
        // connection. The original value is then returned.
        try
        {
            PassphraseDialog dialog = new PassphraseDialog();

            if (context.Instance is SecureFTPConnection)
            {
                dialog.SetPassphrase(((SecureFTPConnection)context.Instance).ClientPrivateKeyPassphrase);
            }
            else if (context.Instance is FtpConnectionWrapper)
            {
                dialog.SetPassphrase(((SecureFTPConnection)((FtpConnectionWrapper)context.Instance).GetConnection()).ClientPrivateKeyPassphrase);
            }

            dialog.Text = "Client Key File Passphrase";
            dialog.GetPromptLabel().Text = "Passphrase";

            // Cancel leaves value as it was passed in.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                value = dialog.GetPassphrase();
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
        return value;
    }
}
