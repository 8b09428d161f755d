/*
 * Lets the user edit one network setting in a dialog. The constructor copies the given NetSetting
 * into the text boxes, replacing the designer's defaults. Clicking OK writes the boxes back into
 * that same object and closes the dialog. Cancel closes it without touching the object.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PanoramaCam
{
    public class NetForm : Form
    {
        private GroupBox groupBoxServer;
        private CheckBox checkBoxSavePass;
        private TextBox textBoxServerPass;
        private Label label6;
        private TextBox textBoxServerUser;
        private Label label5;
        private TextBox textBoxServerFolder;
        private Label label4;
        private TextBox textBoxServerName;
        private Label label3;
        private Button buttonOK;
        private Button buttonCancel;
        private TextBox textBoxName;
        private Label label1;

        /// <summary>
        /// Holds the caller's own object, not a copy, so the caller sees OK's changes directly.
        /// </summary>
        public NetSetting netSetting;

        public NetForm(NetSetting net)
        {
            InitializeComponent();
            this.netSetting = net;

            this.textBoxName.Text = netSetting.name;
            this.textBoxServerName.Text = netSetting.host;
            this.textBoxServerFolder.Text = netSetting.path;
            this.textBoxServerUser.Text = netSetting.user;
            this.textBoxServerPass.Text = netSetting.pass;
            this.checkBoxSavePass.Checked = netSetting.savePassFlag;
        }

        private void Finalize()
        {
        }

        /// <summary>
        /// buttonOK carries DialogResult.OK, so the form closes once this handler returns; the
        /// caller reads the results from netSetting afterwards.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            netSetting.name = this.textBoxName.Text;
            netSetting.host = this.textBoxServerName.Text;
            // Makes the folder always end in a slash: "/tmp" becomes "/tmp/", "/tmp/" is kept as
            // is, and an empty box gives "/".
            if (!this.textBoxServerFolder.Text.EndsWith("/"))
            {
                netSetting.path = this.textBoxServerFolder.Text + "/";
            }
            else
            {
                netSetting.path = this.textBoxServerFolder.Text;
            }
            netSetting.user = this.textBoxServerUser.Text;
            netSetting.pass = this.textBoxServerPass.Text;
            netSetting.savePassFlag = this.checkBoxSavePass.Checked;
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            Finalize();

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBoxServer = new System.Windows.Forms.GroupBox();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxSavePass = new System.Windows.Forms.CheckBox();
            this.textBoxServerPass = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.textBoxServerUser = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxServerFolder = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxServerName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxServer.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxServer
            // 
            this.groupBoxServer.Controls.Add(this.textBoxName);
            this.groupBoxServer.Controls.Add(this.label1);
            this.groupBoxServer.Controls.Add(this.checkBoxSavePass);
            this.groupBoxServer.Controls.Add(this.textBoxServerPass);
            this.groupBoxServer.Controls.Add(this.label6);
            this.groupBoxServer.Controls.Add(this.textBoxServerUser);
            this.groupBoxServer.Controls.Add(this.label5);
            this.groupBoxServer.Controls.Add(this.textBoxServerFolder);
            this.groupBoxServer.Controls.Add(this.label4);
            this.groupBoxServer.Controls.Add(this.textBoxServerName);
            this.groupBoxServer.Controls.Add(this.label3);
            this.groupBoxServer.Location = new System.Drawing.Point(6, 5);
            this.groupBoxServer.Name = "groupBoxServer";
            this.groupBoxServer.Size = new System.Drawing.Size(236, 169);
            this.groupBoxServer.TabIndex = 16;
            this.groupBoxServer.TabStop = false;
            this.groupBoxServer.Text = "ネットワークの設定";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(71, 19);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(153, 19);
            this.textBoxName.TabIndex = 0;
            this.textBoxName.Text = "evviza.com";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 12);
            this.label1.TabIndex = 9;
            this.label1.Text = "表示名:";
            // 
            // checkBoxSavePass
            // 
            this.checkBoxSavePass.AutoSize = true;
            this.checkBoxSavePass.Checked = true;
            this.checkBoxSavePass.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSavePass.Location = new System.Drawing.Point(17, 146);
            this.checkBoxSavePass.Name = "checkBoxSavePass";
            this.checkBoxSavePass.Size = new System.Drawing.Size(123, 16);
            this.checkBoxSavePass.TabIndex = 8;
            this.checkBoxSavePass.Text = "パスワードを保存する";
            this.checkBoxSavePass.UseVisualStyleBackColor = true;
            // 
            // textBoxServerPass
            // 
            this.textBoxServerPass.Location = new System.Drawing.Point(71, 119);
            this.textBoxServerPass.Name = "textBoxServerPass";
            this.textBoxServerPass.PasswordChar = '*';
            this.textBoxServerPass.Size = new System.Drawing.Size(153, 19);
            this.textBoxServerPass.TabIndex = 7;
            this.textBoxServerPass.Text = "hogehoge";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(9, 121);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(54, 12);
            this.label6.TabIndex = 6;
            this.label6.Text = "パスワード:";
            // 
            // textBoxServerUser
            // 
            this.textBoxServerUser.Location = new System.Drawing.Point(71, 94);
            this.textBoxServerUser.Name = "textBoxServerUser";
            this.textBoxServerUser.Size = new System.Drawing.Size(153, 19);
            this.textBoxServerUser.TabIndex = 5;
            this.textBoxServerUser.Text = "user";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 96);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(37, 12);
            this.label5.TabIndex = 4;
            this.label5.Text = "ユーザ:";
            // 
            // textBoxServerFolder
            // 
            this.textBoxServerFolder.Location = new System.Drawing.Point(71, 69);
            this.textBoxServerFolder.Name = "textBoxServerFolder";
            this.textBoxServerFolder.Size = new System.Drawing.Size(153, 19);
            this.textBoxServerFolder.TabIndex = 3;
            this.textBoxServerFolder.Text = "/tmp";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 71);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(42, 12);
            this.label4.TabIndex = 2;
            this.label4.Text = "フォルダ:";
            // 
            // textBoxServerName
            // 
            this.textBoxServerName.Location = new System.Drawing.Point(71, 44);
            this.textBoxServerName.Name = "textBoxServerName";
            this.textBoxServerName.Size = new System.Drawing.Size(153, 19);
            this.textBoxServerName.TabIndex = 1;
            this.textBoxServerName.Text = "www.evviza.com";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 46);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(34, 12);
            this.label3.TabIndex = 0;
            this.label3.Text = "ホスト:";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(33, 180);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 17;
            this.buttonOK.Text = "設定";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(136, 180);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 18;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // NetForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(247, 209);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBoxServer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.Name = "NetForm";
            this.Text = "設定フォーム";
            this.groupBoxServer.ResumeLayout(false);
            this.groupBoxServer.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
