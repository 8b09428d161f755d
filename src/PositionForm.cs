using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PanoramaCam
{
    /// <summary>
    /// 配置調整フォーム：撮影画像をドラッグしてパノラマ上の位置を調整する
    /// </summary>
    public class PositionForm : Form
    {
        private Panel panelScroll;
        private Panel panelCanvas;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>
        /// 画像の位置（番号→矩形）．キャンセルで元に戻せるようにコピーを編集する
        /// </summary>
        private Hashtable panoramaRectHolder;

        /// <summary>
        /// 撮影画像（番号→画像）．無い番号は枠だけ描く
        /// </summary>
        private Hashtable imageHolder = new Hashtable();

        private int imageCnt;
        private int dragNum = -1;
        private Point dragStart;

        public PositionForm(String directory, int xMax, int yMax, Size imageSize, Hashtable rectHolder)
        {
            InitializeComponent();

            this.panoramaRectHolder = (Hashtable)rectHolder.Clone();
            this.imageCnt = xMax * yMax;

            for (int num = 0; num < imageCnt; num++)
            {
                String file = directory + @"/" + num + ".jpg";
                if (File.Exists(file))
                {
                    using (Image image = Image.FromFile(file))
                    {
                        imageHolder.Add(num, new Bitmap(image, imageSize));
                    }
                }
            }
            UpdateCanvasSize();
        }

        /// <summary>
        /// 調整後の画像の位置
        /// </summary>
        public Hashtable PanoramaRectHolder
        {
            get
            {
                return panoramaRectHolder;
            }
        }

        private void UpdateCanvasSize()
        {
            Size size = Size.Empty;
            for (int num = 0; num < imageCnt; num++)
            {
                Rectangle rect = (Rectangle)panoramaRectHolder[num];
                size.Width = Math.Max(size.Width, rect.Right);
                size.Height = Math.Max(size.Height, rect.Bottom);
            }
            panelCanvas.Size = size;
        }

        private void panelCanvas_Paint(object sender, PaintEventArgs e)
        {
            for (int num = 0; num < imageCnt; num++)
            {
                Rectangle rect = (Rectangle)panoramaRectHolder[num];
                Bitmap image = (Bitmap)imageHolder[num];
                if (image != null)
                {
                    e.Graphics.DrawImage(image, rect);
                }
                e.Graphics.DrawRectangle(num == dragNum ? Pens.Red : Pens.Gray, rect);
            }
        }

        private void panelCanvas_MouseDown(object sender, MouseEventArgs e)
        {
            //上に描かれている画像から探す
            for (int num = imageCnt - 1; num >= 0; num--)
            {
                if (((Rectangle)panoramaRectHolder[num]).Contains(e.Location))
                {
                    dragNum = num;
                    dragStart = e.Location;
                    break;
                }
            }
        }

        private void panelCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragNum == -1) return;

            Rectangle rect = (Rectangle)panoramaRectHolder[dragNum];
            rect.X = Math.Max(0, rect.X + e.X - dragStart.X);
            rect.Y = Math.Max(0, rect.Y + e.Y - dragStart.Y);
            panoramaRectHolder[dragNum] = rect;
            dragStart = e.Location;

            UpdateCanvasSize();
            panelCanvas.Invalidate();
        }

        private void panelCanvas_MouseUp(object sender, MouseEventArgs e)
        {
            panelCanvas_MouseMove(sender, e);
            dragNum = -1;
            panelCanvas.Invalidate();
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Bitmap image in imageHolder.Values)
                {
                    image.Dispose();
                }
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelScroll = new System.Windows.Forms.Panel();
            this.panelCanvas = new System.Windows.Forms.Panel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.panelScroll.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelScroll
            // 
            this.panelScroll.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelScroll.AutoScroll = true;
            this.panelScroll.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelScroll.Controls.Add(this.panelCanvas);
            this.panelScroll.Location = new System.Drawing.Point(6, 5);
            this.panelScroll.Name = "panelScroll";
            this.panelScroll.Size = new System.Drawing.Size(772, 460);
            this.panelScroll.TabIndex = 0;
            // 
            // panelCanvas
            // 
            this.panelCanvas.BackColor = System.Drawing.Color.White;
            this.panelCanvas.Location = new System.Drawing.Point(0, 0);
            this.panelCanvas.Name = "panelCanvas";
            this.panelCanvas.Size = new System.Drawing.Size(1500, 660);
            this.panelCanvas.TabIndex = 0;
            this.panelCanvas.Paint += new System.Windows.Forms.PaintEventHandler(this.panelCanvas_Paint);
            this.panelCanvas.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelCanvas_MouseDown);
            this.panelCanvas.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelCanvas_MouseMove);
            this.panelCanvas.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelCanvas_MouseUp);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(622, 471);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(703, 471);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // PositionForm
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 500);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.panelScroll);
            this.Name = "PositionForm";
            this.Text = "配置調整";
            this.panelScroll.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
