using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Manager;
using CursorResources;

namespace UserManagement
{
    /// <summary>
    /// One user row as a small tile. The icon drags or opens the user, the name link opens the
    /// user's settings, and the checkbox toggles Enabled. Everything binds through
    /// userBindingSource to the User table.
    /// </summary>
    internal class UserControl2 : UserControl
    {
        private ConfigDataSet dataSet ;
        private bool mouse ;
        private IContainer components ;
        private BindingSource userBindingSource ;
        private PictureBox userIcon ;
        private LinkLabel userName ;
        private CheckEdit checkEdit1 ;

        public UserControl2  ( )
        {
            InitializeComponent() ;

            // The hand cursor marks the icon as something to drag or double-click.
            userIcon.Cursor = Cursors2.HandCursor ;
        }

        public void SetDataSet
            (
                ConfigDataSet  dataSet
            )
        {   
            // Sets both the field and the binding source. The "User" DataMember from
            // InitializeComponent then picks the table.
            userBindingSource.DataSource = this.dataSet = dataSet ;
        }

        public int GetPosition
            (
            )
        {
            // Position indexes the view sorted by UserName, not the table's row order.
            return userBindingSource.Position ;
        }

        public void SetPosition
            (
                int  position
            )
        {
            userBindingSource.Position = position ;
        }

        public ConfigDataSet.UserRow GetCurrentUserRow
            (
            )
        {
            // The row is reached through the sorted view's DataRowView. An empty list leaves
            // Position at -1, which this indexer rejects.
            DataRowView    rowview  = ( DataRowView ) userBindingSource [ GetPosition() ] ;
            return ( ConfigDataSet.UserRow ) rowview.Row ;

        }

        private void OnMouseDown
            (
                object          sender ,
                MouseEventArgs    e
            )
        {
            // Only the left button arms a drag.
            mouse = ( e.Button == MouseButtons.Left ) ;
        }

        private void OnMouseMove
            (
                object          sender ,
                MouseEventArgs    e
            )
        {
            // While armed, the first mouse move starts the drag. Up or leave disarms it.
            if  ( mouse )
            {
               DataRowView      rowview  = ( DataRowView ) userBindingSource [ GetPosition() ] ;
               ConfigDataSet.UserRow   row  = ( ConfigDataSet.UserRow ) rowview.Row ;
               // Drag payload is text such as "User:7". Drop targets must parse this prefix and
               // allow the Link effect.
               DoDragDrop ( "User:" + row.UserID , DragDropEffects.Link ) ;
            }
        }

        private void OnMouseUp
            (
                object          sender ,
                MouseEventArgs    e
            )
        {
            mouse = false ;
        }

        private void OnMouseLeave
            (
                object          sender ,
                EventArgs    e
            )
        {
            // Leaving the icon disarms the drag, so later moves after returning do not start one
            // without a fresh press.
            mouse = false ;
        }

        /// <summary>
        /// ParentForm must be a MainForm, or the cast throws.
        /// </summary>
        private void OnDoubleClick
            (
                object          sender ,
                EventArgs    e
            )
        {
            ((MainForm)ParentForm).ShowUserConfig(
                GetCurrentUserRow().UserID);
        }

        private void userName_LinkClicked
            (
                object           sender ,
                LinkLabelLinkClickedEventArgs    e
            )
        {
            ((MainForm)ParentForm).ShowUserConfig(
                GetCurrentUserRow().UserID);
        }

        private void checkEdit1_CheckedChanged
            (
                object    sender ,
                EventArgs  e
            )
        {
            // Pushes the checkbox change into the UserRow at once instead of waiting for a
            // position change.
            userBindingSource.EndEdit ( ) ;
        }

        protected override void Dispose ( bool disposing )
        {
            if ( disposing && components != null )
            {
                components.Dispose ( ) ;
            }
            base.Dispose ( disposing ) ;
        }

        private void InitializeComponent ( )
        {
            this.components = new System.ComponentModel.Container ( ) ;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager ( typeof ( UserControl2 ) ) ;
            this.userIcon = new System.Windows.Forms.PictureBox ( ) ;
            // Added to components, so Dispose releases it.
            this.userBindingSource = new System.Windows.Forms.BindingSource ( this.components ) ;
            this.userName = new System.Windows.Forms.LinkLabel ( ) ;
            this.checkEdit1 = new DevExpress.XtraEditors.CheckEdit ( ) ;
            ( ( System.ComponentModel.ISupportInitialize ) ( this.userIcon ) ).BeginInit ( ) ;
            ( ( System.ComponentModel.ISupportInitialize ) ( this.checkEdit1.Properties ) ).BeginInit ( ) ;
            this.SuspendLayout ( ) ;
            // 
            // userIcon
            // 
            this.userIcon.Image = ( ( System.Drawing.Image ) ( resources.GetObject ( "userIcon.Image" ) ) ) ;
            this.userIcon.Location = new System.Drawing.Point ( 1 , 2 ) ;
            this.userIcon.Name = "userIcon" ;
            this.userIcon.Size = new System.Drawing.Size ( 24 , 28 ) ;
            this.userIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize ;
            this.userIcon.TabIndex = 9 ;
            this.userIcon.TabStop = false ;
            this.userIcon.DoubleClick += new System.EventHandler ( this.OnDoubleClick ) ;
            this.userIcon.MouseLeave += new System.EventHandler ( this.OnMouseLeave ) ;
            this.userIcon.MouseMove += new System.Windows.Forms.MouseEventHandler ( this.OnMouseMove ) ;
            this.userIcon.MouseDown += new System.Windows.Forms.MouseEventHandler ( this.OnMouseDown ) ;
            this.userIcon.MouseUp += new System.Windows.Forms.MouseEventHandler ( this.OnMouseUp ) ;
            // 
            // userBindingSource
            // 
            this.userBindingSource.DataMember = "User" ;
            // Only the schema type at design time. SetDataSet supplies the actual data set.
            this.userBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet ( ) ;
            // Sorting by UserName defines what GetPosition and SetPosition mean.
            this.userBindingSource.Sort = "UserName" ;
            // 
            // userName
            // 
            this.userName.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
                        | System.Windows.Forms.AnchorStyles.Right ) ) ) ;
            this.userName.AutoEllipsis = true ;
            // Formatting is enabled on this binding, so the row value is converted for display.
            this.userName.DataBindings.Add ( new System.Windows.Forms.Binding ( "Text" , this.userBindingSource , "UserName" , true ) ) ;
            this.userName.Location = new System.Drawing.Point ( 25 , 0 ) ;
            this.userName.Name = "userName" ;
            this.userName.Size = new System.Drawing.Size ( 71 , 14 ) ;
            this.userName.TabIndex = 15 ;
            this.userName.TabStop = true ;
            this.userName.Text = "linkLabel1" ;
            this.userName.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler ( this.userName_LinkClicked ) ;
            // 
            // checkEdit1
            // 
            this.checkEdit1.DataBindings.Add ( new System.Windows.Forms.Binding ( "EditValue" , this.userBindingSource , "Enabled" , true ) ) ;
            this.checkEdit1.Location = new System.Drawing.Point ( 26 , 15 ) ;
            this.checkEdit1.Name = "checkEdit1" ;
            this.checkEdit1.Properties.Caption = "Enabled" ;
            this.checkEdit1.Size = new System.Drawing.Size ( 75 , 19 ) ;
            this.checkEdit1.TabIndex = 16 ;
            // Each toggle commits through EndEdit.
            this.checkEdit1.CheckedChanged += new System.EventHandler ( this.checkEdit1_CheckedChanged ) ;
            // 
            // SystemUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF ( 6F , 13F ) ;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font ;
            this.BackColor = System.Drawing.Color.Transparent ;
            this.Controls.Add ( this.checkEdit1 ) ;
            this.Controls.Add ( this.userName ) ;
            this.Controls.Add ( this.userIcon ) ;
            this.Name = "SystemUserControl" ;
            this.Size = new System.Drawing.Size ( 96 , 34 ) ;
            ( ( System.ComponentModel.ISupportInitialize ) ( this.userIcon ) ).EndInit ( ) ;
            ( ( System.ComponentModel.ISupportInitialize ) ( this.userBindingSource ) ).EndInit ( ) ;
            ( ( System.ComponentModel.ISupportInitialize ) ( this.checkEdit1.Properties ) ).EndInit ( ) ;
            this.ResumeLayout ( false ) ;
            this.PerformLayout ( ) ;
        }
    }
}
