using System;
using System.Drawing;
using System.Windows.Forms;

namespace EnterpriseDT.Net.Ftp.Ssl
{
    /// <summary>
    /// Lists the certificates of the trusted root CAs store (which validate FTPS servers), and
    /// imports and removes them.
    /// </summary>
    internal class CertificateManagerForm : Form
    {
        private ListBox certificates = new ListBox();

        public CertificateManagerForm()
        {
            Text = "Certificate Manager";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 280);
            certificates.SetBounds(8, 8, 404, 232);
            certificates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(certificates);
            AddButton("Import...", 8, delegate { Import(); });
            AddButton("Remove", 92, delegate { Remove(); });
            Button close = AddButton("Close", 336, delegate { Close(); });
            close.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            CancelButton = close;
            ListCertificates();
        }

        private Button AddButton(string text, int left, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(left, 248, 76, 23);
            button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button.Click += click;
            Controls.Add(button);
            return button;
        }

        private void ListCertificates()
        {
            certificates.Items.Clear();
            try
            {
                foreach (SSLFTPCertificate certificate in SSLFTPCertificate.GetCACertificates())
                    certificates.Items.Add(new Item(certificate));
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void Import()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Certificates (*.cer;*.crt;*.pem)|*.cer;*.crt;*.pem|All files (*.*)|*.*";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    SSLFTPCertificate.ImportCACertificate(SSLFTPCertificate.CreateFromFile(dialog.FileName));
                }
                catch (Exception e)
                {
                    MessageBox.Show(this, e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            ListCertificates();
        }

        private void Remove()
        {
            Item item = certificates.SelectedItem as Item;
            if (item == null)
                return;
            try
            {
                SSLFTPCertificate.RemoveCACertificate(item.Certificate);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            ListCertificates();
        }

        private class Item
        {
            internal SSLFTPCertificate Certificate;

            internal Item(SSLFTPCertificate certificate)
            {
                Certificate = certificate;
            }

            public override string ToString()
            {
                return Certificate.Name;
            }
        }
    }
}
