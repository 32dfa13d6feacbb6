/*
 * Shows the license held by this machine's server entry in the admin config and offers the actions
 * around it: compare editions, purchase, activate, upgrade, extend support, and request or enter a
 * key offline. Every read and write goes through the admin server link's shared config data. The
 * license is rebuilt from the machine server row and the machine ID each time it is asked for, so
 * the display follows whatever the config holds at that moment. Opening the view fills the text
 * boxes and indicators, and each refresh recalculates which links are visible. Accepting a key or
 * an upgrade follows a fixed order: write the key or edition into config, refresh the display,
 * save changes, then have the owner form reapply the edition and check restricted mode.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using EnterpriseDT.Net.FtpServer.Manager.View;
using EnterpriseDT.Net.FtpServer.Manager.View.Help;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.License;
using System.Security.Cryptography;
using System.IO;
using System.Diagnostics;
using Licensing;
using App.Forms.Activation;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Licensing
{
    /// <summary>
    /// View for licensing configuration.
    /// </summary>
    public class ServerLicenseView : ViewBase
    {
        #region Fields

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private System.Windows.Forms.TextBox licenseType;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox licenseOwner;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox expiryDate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel requestKey;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.LinkLabel enterKey;
        private System.Windows.Forms.TextBox licenseEdition;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.LinkLabel licenseError;
        private EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpBrowser helpBrowser1;
        private System.Windows.Forms.LinkLabel purchaseLink;
        private System.Windows.Forms.Label licenseExpired;
        private System.Windows.Forms.LinkLabel activateManually;
        private System.Windows.Forms.LinkLabel editionLink;
        private System.Windows.Forms.LinkLabel updateSupport;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.LinkLabel upgradeToPro;
        /// <summary>
        /// Logger used when the link visibility update fails and when the mail client cannot be
        /// started.
        /// </summary>
        private Logger log = Logger.GetLogger("ServerLicenseView");

        #endregion

        #region Constructors

        /// <summary>
        /// Create a new instance of ServerLicensingView.
        /// </summary>
        public ServerLicenseView()
        {
            // Controls must exist before UpdateView sets their visibility; the text boxes keep
            // their designer text "(none)" until the view opens.
            this.InitializeComponent();
            UpdateView();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Decides which action links show from the current license and the configured edition. No
        /// license or a trial shows the purchase and activation links. A production license shows
        /// the support link. The upgrade link needs a license and a Standard configured edition,
        /// trial or not. Example: a production license with Standard configured shows the compare,
        /// upgrade and support links, and hides the purchase and activation links.
        /// </summary>
        private void UpdateView()
        {
            try
            {
                ActivationKeys.ActivationKeyReader license = MachineLicense;
                this.purchaseLink.Visible = this.activateManually.Visible = license == null
                    || license.IsTrial();
                this.editionLink.Visible = license == null || license.IsTrial()
                    || ServerHost.AdminServerLink.GetInstance().GetConfigData().ConfigEdition == Edition.Standard;
                this.updateSupport.Visible = license != null && !license.IsTrial();
                this.upgradeToPro.Visible = license != null
                    && ServerHost.AdminServerLink.GetInstance().GetConfigData().ConfigEdition == Edition.Standard;
            }
            catch (Exception e)
            {
                // Any exception from the config or license lookup is logged, and the links keep
                // whatever visibility they already had.
                log.Error("No license was found for this machine", e);
            }

        }
        #endregion

        #region Properties

        /// <summary>
        /// Server row for this machine in the current config; the activation key is read from it
        /// and written back to it.
        /// </summary>
        private EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.ServerRow
        MachineServerRow
        {
            get
            {
                return ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineServerRow;
            }
        }

        /// <summary>
        /// Builds a new validator on every access from the row's stored key and the raw machine ID,
        /// so it reflects a key written to the row just before. Callers treat null as no license.
        /// </summary>
        private ActivationKeys.ActivationKeyReader MachineLicense
        {
            get
            {
                return MachineServerRow.CreateLicenseValidator(
                    ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineID);
            }
        }



        #endregion

        #region Event handling

        /// <summary>
        /// Refreshes the display each time the view is about to open, so config changes made
        /// elsewhere are picked up.
        /// </summary>
        private void ServerLicenseView_ViewOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            OnDisplayLicenseStatus(MachineLicense);
        }

        /// <summary>
        /// Update the license controls to reflect the given license.
        /// </summary>
        /// <param name="license"></param>
        private void OnDisplayLicenseStatus(ActivationKeys.ActivationKeyReader license)
        {
            if (license != null)
            {
                licenseOwner.Text = license.OwnerName();
                licenseType.Text = license.IsTrial() ? "Trial" : "Production";
                licenseEdition.Text = ServerHost.AdminServerLink.GetInstance().GetConfigData().ConfigEdition.ToString();
                // The error link shows when the license's edition level is numerically below the
                // configured edition; for example, level 1 against a configured 2 shows it, and
                // equal values hide it.
                licenseError.Visible =
                    ((int)license.EditionLevel() < (int)ServerHost.AdminServerLink.GetInstance().GetConfigData().ConfigEdition);
                // Year 9999 is treated as a license without expiry and is shown as Never.
                if (license.ExpiryDate().Year == 9999)
                {
                    this.expiryDate.Text = "Never";
                }
                else
                {
                    this.expiryDate.Text = license.ExpiryDate().ToShortDateString();
                }
                // Compared against local time now, so a date earlier than the current moment shows
                // the EXPIRED label.
                this.licenseExpired.Visible = license.ExpiryDate() < DateTime.Now;
                UpdateView();
            }
            else
            {
                // Without a license every field falls back to (none), and the expired label is
                // hidden.
                licenseOwner.Text = "(none)";
                licenseType.Text = "(none)";
                licenseEdition.Text = "(none)";
                expiryDate.Text = "(none)";
                licenseExpired.Visible = false;
                UpdateView();
            }
        }

        #region Offline Activation


        /// <summary>
        /// Send e-mail requesting activation key (offline activation).
        /// </summary>
        /// <param name="e"></param>
        private void requestKey_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Builds a request from the purchase reference, the hashed machine ID, the configured
            // edition and the version string. It shows the request for preview and opens the mail
            // handler only when the preview returns Yes. Cancelling either dialog sends nothing.
            PurchaseReferenceForm frm = new PurchaseReferenceForm();
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                // Template throws ApplicationException when the embedded resource is absent; that
                // exception propagates out of this handler.
                string body = Template();
                body = String.Format(body, frm.GetPurchaseReference(), MachineID,
                    ServerHost.AdminServerLink.GetInstance().GetConfigData().ConfigEdition,
                    ServerHost.AdminServerLink.GetInstance().GetConfigData().VersionString);
                EmailPreviewDialog dlg = new EmailPreviewDialog();
                dlg.bodyText.Text = body;
                DialogResult result = dlg.ShowDialog(this);
                if (result == DialogResult.Yes)
                {
                    try
                    {
                        //replace windows new lines with linux ones for the benefit of webmail
                        body = body.Replace("\r", "").Replace("\n", "%0a");
                        // After the replacements above, the body has no carriage returns and each
                        // line feed is encoded as %0a. All other characters go into the URI as
                        // they stand.
                        String parameters = String.Format("mailto:{0}?subject={1}&body={2}",
                                                 "sales@vendor.example",
                                                 "Complete FTP License Request",
                                                 body);
                        // Starting a mailto URI opens the system's registered mail handler; on any
                        // failure the error is logged and the user is asked to send the details by
                        // mail.
                        Process.Start(parameters);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Failed to launch email client", ex);
                        MessageBox.Show(this, "Failed to send activation details. "
                                        + "Please email to sales@vendor.example",
                                  "Complete FTP License Request",
                                  MessageBoxButtons.OK);
                    }
                }
            }
        }

        /// <summary>
        /// Get the machine ID, as it will appear in the activation key email.
        /// </summary>
        private string MachineID
        {
            get
            {
                // The ID sent out is the Base64 of the MD5 of the raw ID's ASCII bytes, so its
                // length is 24 characters (16 bytes, padded). Validation still uses the raw ID;
                // only this digest is shown or mailed.
                MD5 md5 = MD5.Create();
                String id = ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineID;
                byte[] hash = md5.ComputeHash(Encoding.ASCII.GetBytes(id));
                return Convert.ToBase64String(hash);
            }
        }

        /// <summary>
        /// Locate the example email text and replace fields (see resource file
        /// requestEmail.txt).
        /// </summary>
        /// <returns></returns>
        private string Template()
        {
            // Takes the first manifest resource whose name contains requestEmail.txt. Its named
            // placeholders become format indexes 0 to 3, which match the argument order of the
            // String.Format call in requestKey_LinkClicked.
            foreach (string res in this.GetType().Assembly.GetManifestResourceNames())
            {
                if (res.Contains("requestEmail.txt"))
                {
                    StreamReader reader = new StreamReader(
                        this.GetType().Assembly.GetManifestResourceStream(res));
                    string body = reader.ReadToEnd();
                    body = body.Replace("{PURCHASE_REFERENCE}", "{0}").
                                Replace("{MACHINE_ID}", "{1}").
                                Replace("{EDITION}", "{2}").
                                Replace("{VERSION}", "{3}");
                    return body;
                }
            }
            // Reached only when no resource name matches.
            throw new ApplicationException("E-mail template is missing.");
        }

        /// <summary>
        /// Prompt user for the activation key.
        /// </summary>
        /// <param name="e"></param>
        private void enterKey_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The key is stored only when the dialog returns OK and LicenseValidateActivation
            // accepts it.
            EnterKeyDialog frm = new EnterKeyDialog();
            if (frm.ShowDialog(this) == DialogResult.OK
                && LicenseValidateActivation(frm.GetActivationKey()))
            {
                MachineServerRow.ActivationKey = frm.GetActivationKey();
                //we must write back the edition, as this is not stored in the
                //activation key
                ServerHost.AdminServerLink.GetInstance().GetConfigData().Version[0].Edition = (int)MachineLicense.EditionLevel();
                // The display is refreshed from a validator built on the newly stored key, and
                // only then are the changes saved.
                OnDisplayLicenseStatus(MachineLicense);
                // SaveChanges persists the key and the edition written above; ApplyEdition and
                // DetectRestrictedMode then update the rest of the manager to match the edition
                // read back from config.
                ServerHost.AdminServerLink.GetInstance().SaveChanges();
                OwnerForm.ApplyEdition(ServerHost.AdminServerLink.GetInstance().GetConfigData().ConfigEdition);
                OwnerForm.DetectRestrictedMode();
            }
        }

        /// <summary>
        /// Update config with the activation key just entered.
        /// </summary>
        /// <param name="activationKey"></param>
        private bool LicenseValidateActivation(string activationKey)
        {
            // Checks the key against two embedded verification values in turn and keeps the second
            // reader when the first does not match this machine. It returns false with an error
            // dialog when neither matches, or when the key's edition level is below the configured
            // edition. Otherwise it returns true. Nothing is written to config here.
            ActivationKeys.ActivationKeyReader item;
            // try the first key, then the second one
            String machineID = ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineID;
            item = new ActivationKeys.ActivationKeyReader(
                "0011010001040097BEC4C3BF19A537AFFFA37FCB881A3AA6DF99F12A6068F87199463CBE7414BDA33E49266C485F613510AE63CF735295D9B2513AD29D3419FEF76D0BA7F97E97152218DA5A4050B780894F1BED760FE5327CC27A8A0EB55089D94FD8A9E3BA248FEBCB39218BBD5FCFD07425E4EF1B5DC169F1AFBDD831769C8E86D45F99B6E7",
                activationKey,
                machineID);
            // The second reader is built only if the first fails; if the second also fails, the
            // key is rejected as corrupt.
            if (!item.IsMachineValid())
            {
                item = new ActivationKeys.ActivationKeyReader(
                    "0011010001040081FC3EFE8095FB65477D474EBF3B51C44D681E179104861ABD99A98947B8D1059681239E88E7BACB9A2F27F0CF1B179F18214674CCF734860303EA0904FA14CB6D0652EF1031BF25A8F2BBD59C0653E4CB7BD745B0AAFA5AC734CBAAC919263D9F5027C0206D184F6AEF5574A593DC0F0820C28B7F55FFEE76C3F47498311F17",
                    activationKey,
                    machineID);
            }
            if (!item.IsMachineValid())
            {
                MessageBoxes.MessageDialog.Show(this, "Corrupt license.  Please contact support (support@vendor.example).",
                    "License Error",
                    MessageBoxIcon.Error);
                return false;
            }
            else if ((int)item.EditionLevel() < (int)ServerHost.AdminServerLink.GetInstance().GetConfigData().ConfigEdition)
            {
                // A key that matches the machine is still refused when its level is below the
                // configured edition. Equal or higher levels pass.
                String msg = String.Format("This license is for a lower edition.  {0} " +
                    "features have been enabled, but the license is only for the {1} " +
                    "edition.", ServerHost.AdminServerLink.GetInstance().GetConfigData().ConfigEdition, item.EditionLevel());
                MessageBoxes.MessageDialog.Show(this, msg, "License Error",
                    MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// License error indicator was clicked - display the error.
        /// </summary>
        /// <param name="e"></param>
        private void licenseError_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // When no license is available, the message names Professional as the licensed
            // edition.
            String msg = String.Format("The installed license is for a lower edition.  {0} " +
               "features have been enabled, but the installed license is only for the {1} " +
               "edition.", ServerHost.AdminServerLink.GetInstance().GetConfigData().ConfigEdition,
               (Edition)(MachineLicense != null ? (int)MachineLicense.EditionLevel()
                    : (int)Edition.Professional));
            MessageBoxes.MessageDialog.Show(this, msg, "License Error",
               MessageBoxIcon.Error);
        }

        #endregion

        /// <summary>
        /// Launch the purchase page on the web site.  It it fails, display the URL
        /// in a message box.
        /// </summary>
        private void purchaseLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LaunchBrowser("http://vendor.example/products/completeftp/purchase.html");
        }

        /// <summary>
        /// Launch the browser on the editions page.
        /// </summary>
        private void editionLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LaunchBrowser("http://vendor.example/products/completeftp/editions.php");
        }

        /// <summary>
        /// Prompt for the activation key, showing the machine ID.
        /// </summary>
        private void activateManually_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ManualActivationForm frm = new ManualActivationForm();
            // The form receives the hashed ID, the same value used in the request email, not the
            // raw machine ID.
            frm.MachineID = this.MachineID;
            if (frm.ShowDialog(this) == DialogResult.OK && LicenseValidateActivation(frm.ActivationKey))
            {
                MachineServerRow.ActivationKey = frm.ActivationKey;
                // Same sequence as enterKey_LinkClicked. The key must be on the row before
                // MachineLicense is read, or the edition would come from the old key.
                ServerHost.AdminServerLink.GetInstance().GetConfigData().Version[0].Edition = (int)MachineLicense.EditionLevel();
                OnDisplayLicenseStatus(MachineLicense);
                ServerHost.AdminServerLink.GetInstance().SaveChanges();
                OwnerForm.ApplyEdition(ServerHost.AdminServerLink.GetInstance().GetConfigData().ConfigEdition);// refresh ui access
                OwnerForm.DetectRestrictedMode();
            }
        }
        /// <summary>
        /// Launch the support page.
        /// </summary>
        private void buyMoreAccounts_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Bound to the Extend update/support period link in InitializeComponent.
            LaunchBrowser("http://vendor.example/products/completeftp/support.html");
        }

        /// <summary>
        /// If the URL cannot be started, it is shown in a dialog so the user can open it by hand;
        /// the exception is not logged.
        /// </summary>
        private void LaunchBrowser(string url)
        {
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception)
            {
                MessageBoxes.MessageDialog.Show(this,
                    "Please visit " + url, "Could not launch browser",
                  MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Upgrade to professional edition.
        /// </summary>
        private void upgradeToPro_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Only a trial switches to Professional here. Any other case, including no license,
            // gets an information message instead.
            ActivationKeys.ActivationKeyReader license = MachineLicense;
            MessageBoxes.MessageDialog msgDlg = new MessageBoxes.MessageDialog();
            msgDlg.TitleText = "Upgrade to Professional Edition";
            if (license != null && license.IsTrial())
            {
                msgDlg.MessageIcon = MessageBoxIcon.Question;
                msgDlg.MessageText = "Are you sure you want to upgrade to CompleteFTP Professional?\n"
                    + "You will not be able to downgrade without reinstalling and deleting your configuration.";
                msgDlg.MessageButtons = MessageBoxButtons.YesNo;
                if (msgDlg.ShowDialog(this) == DialogResult.Yes)
                {
                    //upgrade on trial will take effect instantly
                    ServerHost.AdminServerLink.GetInstance().GetConfigData().Version[0].Edition = (int)Edition.Professional;
                    // The trial license itself is unchanged; only the configured edition is
                    // raised. The display refresh runs before saving, as in the key handlers.
                    OnDisplayLicenseStatus(license);
                    ServerHost.AdminServerLink.GetInstance().SaveChanges();
                    OwnerForm.ApplyEdition(ServerHost.AdminServerLink.GetInstance().GetConfigData().ConfigEdition);// refresh ui access
                    OwnerForm.DetectRestrictedMode();
                }
            }
            else
            {
                msgDlg.MessageIcon = MessageBoxIcon.Information;
                msgDlg.MessageText = "Please e-mail sales@vendor.example to ask about"
                    + " upgrading your CompleteFTP license.";
                msgDlg.ShowDialog(this);
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Designer components are released only on explicit disposal; base disposal always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The offline activation group starts hidden, and the expired label
        /// starts visible until OnDisplayLicenseStatus sets it. Link order in the top-down flow
        /// panel comes from the order of the Controls.Add calls, which places the upgrade link
        /// between the activate and support links. The help browser is given this view, and the
        /// view's HelpBrowser property is set to it.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.editionLink = new System.Windows.Forms.LinkLabel();
            this.purchaseLink = new System.Windows.Forms.LinkLabel();
            this.activateManually = new System.Windows.Forms.LinkLabel();
            this.updateSupport = new System.Windows.Forms.LinkLabel();
            this.helpBrowser1 = new EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpBrowser();
            this.licenseEdition = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.requestKey = new System.Windows.Forms.LinkLabel();
            this.enterKey = new System.Windows.Forms.LinkLabel();
            this.licenseType = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.licenseOwner = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.expiryDate = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.licenseError = new System.Windows.Forms.LinkLabel();
            this.licenseExpired = new System.Windows.Forms.Label();
            this.upgradeToPro = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.flowLayoutPanel1);
            this.panelControl1.Controls.Add(this.helpBrowser1);
            this.panelControl1.Controls.Add(this.licenseEdition);
            this.panelControl1.Controls.Add(this.label2);
            this.panelControl1.Controls.Add(this.groupBox1);
            this.panelControl1.Controls.Add(this.licenseType);
            this.panelControl1.Controls.Add(this.label6);
            this.panelControl1.Controls.Add(this.licenseOwner);
            this.panelControl1.Controls.Add(this.label5);
            this.panelControl1.Controls.Add(this.expiryDate);
            this.panelControl1.Controls.Add(this.label1);
            this.panelControl1.Controls.Add(this.licenseError);
            this.panelControl1.Controls.Add(this.licenseExpired);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(551, 367);
            this.panelControl1.TabIndex = 0;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.editionLink);
            this.flowLayoutPanel1.Controls.Add(this.purchaseLink);
            this.flowLayoutPanel1.Controls.Add(this.activateManually);
            this.flowLayoutPanel1.Controls.Add(this.upgradeToPro);
            this.flowLayoutPanel1.Controls.Add(this.updateSupport);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(152, 19);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(163, 212);
            this.flowLayoutPanel1.TabIndex = 24;
            // 
            // editionLink
            // 
            this.editionLink.AutoSize = true;
            this.editionLink.Location = new System.Drawing.Point(3, 0);
            this.editionLink.Name = "editionLink";
            this.editionLink.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.editionLink.Size = new System.Drawing.Size(88, 18);
            this.editionLink.TabIndex = 22;
            this.editionLink.TabStop = true;
            this.editionLink.Text = "Compare editions";
            this.editionLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.editionLink_LinkClicked);
            // 
            // purchaseLink
            // 
            this.purchaseLink.AutoSize = true;
            this.purchaseLink.Location = new System.Drawing.Point(3, 18);
            this.purchaseLink.Name = "purchaseLink";
            this.purchaseLink.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.purchaseLink.Size = new System.Drawing.Size(97, 18);
            this.purchaseLink.TabIndex = 19;
            this.purchaseLink.TabStop = true;
            this.purchaseLink.Text = "Purchase a license";
            this.purchaseLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.purchaseLink_LinkClicked);
            // 
            // activateManually
            // 
            this.activateManually.AutoSize = true;
            this.activateManually.Location = new System.Drawing.Point(3, 36);
            this.activateManually.Name = "activateManually";
            this.activateManually.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.activateManually.Size = new System.Drawing.Size(105, 18);
            this.activateManually.TabIndex = 21;
            this.activateManually.TabStop = true;
            this.activateManually.Text = "Activate your license";
            this.activateManually.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.activateManually_LinkClicked);
            // 
            // updateSupport
            // 
            this.updateSupport.AutoSize = true;
            this.updateSupport.Location = new System.Drawing.Point(3, 72);
            this.updateSupport.Name = "updateSupport";
            this.updateSupport.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.updateSupport.Size = new System.Drawing.Size(148, 18);
            this.updateSupport.TabIndex = 23;
            this.updateSupport.TabStop = true;
            this.updateSupport.Text = "Extend update/support period";
            this.updateSupport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.buyMoreAccounts_LinkClicked);
            // 
            // helpBrowser1
            // 
            this.helpBrowser1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.helpBrowser1.Location = new System.Drawing.Point(346, 19);
            this.helpBrowser1.Name = "helpBrowser1";
            this.helpBrowser1.Size = new System.Drawing.Size(185, 328);
            this.helpBrowser1.TabIndex = 19;
            this.helpBrowser1.Topic = null;
            this.helpBrowser1.View = this;
            // 
            // licenseEdition
            // 
            this.licenseEdition.Location = new System.Drawing.Point(19, 76);
            this.licenseEdition.Name = "licenseEdition";
            this.licenseEdition.ReadOnly = true;
            this.licenseEdition.Size = new System.Drawing.Size(100, 20);
            this.licenseEdition.TabIndex = 17;
            this.licenseEdition.Text = "(none)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 61);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(39, 13);
            this.label2.TabIndex = 16;
            this.label2.Text = "Edition";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.requestKey);
            this.groupBox1.Controls.Add(this.enterKey);
            this.groupBox1.Location = new System.Drawing.Point(5, 285);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(130, 77);
            this.groupBox1.TabIndex = 15;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Offline Activation";
            this.groupBox1.Visible = false;
            // 
            // requestKey
            // 
            this.requestKey.AutoSize = true;
            this.requestKey.Location = new System.Drawing.Point(6, 25);
            this.requestKey.Name = "requestKey";
            this.requestKey.Size = new System.Drawing.Size(118, 13);
            this.requestKey.TabIndex = 13;
            this.requestKey.TabStop = true;
            this.requestKey.Text = "Request Activation Key";
            this.requestKey.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.requestKey_LinkClicked);
            // 
            // enterKey
            // 
            this.enterKey.AutoSize = true;
            this.enterKey.Location = new System.Drawing.Point(6, 48);
            this.enterKey.Name = "enterKey";
            this.enterKey.Size = new System.Drawing.Size(103, 13);
            this.enterKey.TabIndex = 14;
            this.enterKey.TabStop = true;
            this.enterKey.Text = "Enter Activation Key";
            this.enterKey.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.enterKey_LinkClicked);
            // 
            // licenseType
            // 
            this.licenseType.Location = new System.Drawing.Point(19, 118);
            this.licenseType.Name = "licenseType";
            this.licenseType.ReadOnly = true;
            this.licenseType.Size = new System.Drawing.Size(100, 20);
            this.licenseType.TabIndex = 11;
            this.licenseType.Text = "(none)";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(16, 103);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(71, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "License Type";
            // 
            // licenseOwner
            // 
            this.licenseOwner.Location = new System.Drawing.Point(19, 34);
            this.licenseOwner.Name = "licenseOwner";
            this.licenseOwner.ReadOnly = true;
            this.licenseOwner.Size = new System.Drawing.Size(100, 20);
            this.licenseOwner.TabIndex = 9;
            this.licenseOwner.Text = "(none)";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(16, 19);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(105, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Purchase Reference";
            // 
            // expiryDate
            // 
            this.expiryDate.Location = new System.Drawing.Point(19, 160);
            this.expiryDate.Name = "expiryDate";
            this.expiryDate.ReadOnly = true;
            this.expiryDate.Size = new System.Drawing.Size(100, 20);
            this.expiryDate.TabIndex = 1;
            this.expiryDate.Text = "(none)";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 145);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Expiry Date";
            // 
            // licenseError
            // 
            this.licenseError.AutoSize = true;
            this.licenseError.LinkColor = System.Drawing.Color.Red;
            this.licenseError.Location = new System.Drawing.Point(89, 60);
            this.licenseError.Name = "licenseError";
            this.licenseError.Size = new System.Drawing.Size(46, 13);
            this.licenseError.TabIndex = 18;
            this.licenseError.TabStop = true;
            this.licenseError.Text = "ERROR";
            this.licenseError.Visible = false;
            this.licenseError.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.licenseError_LinkClicked);
            // 
            // licenseExpired
            // 
            this.licenseExpired.AutoSize = true;
            this.licenseExpired.ForeColor = System.Drawing.Color.Red;
            this.licenseExpired.Location = new System.Drawing.Point(83, 145);
            this.licenseExpired.Name = "licenseExpired";
            this.licenseExpired.Size = new System.Drawing.Size(54, 13);
            this.licenseExpired.TabIndex = 20;
            this.licenseExpired.Text = "EXPIRED";
            // 
            // upgradeToPro
            // 
            this.upgradeToPro.AutoSize = true;
            this.upgradeToPro.Location = new System.Drawing.Point(3, 54);
            this.upgradeToPro.Name = "upgradeToPro";
            this.upgradeToPro.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.upgradeToPro.Size = new System.Drawing.Size(155, 18);
            this.upgradeToPro.TabIndex = 24;
            this.upgradeToPro.TabStop = true;
            this.upgradeToPro.Text = "Upgrade to Professional Edition";
            this.upgradeToPro.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.upgradeToPro_LinkClicked);
            // 
            // ServerLicenseView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelControl1);
            this.HelpBrowser = this.helpBrowser1;
            this.Name = "ServerLicenseView";
            this.Size = new System.Drawing.Size(551, 367);
            this.ViewOpening += new System.ComponentModel.CancelEventHandler(this.ServerLicenseView_ViewOpening);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
