namespace SmartCamera
{
    partial class FrmCameraList
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.CamerasGridView = new System.Windows.Forms.DataGridView();
            this.name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.friendName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.vendor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.status = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnConnect = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.CamerasGridView)).BeginInit();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // CamerasGridView
            // 
            this.CamerasGridView.AllowUserToAddRows = false;
            this.CamerasGridView.AllowUserToDeleteRows = false;
            this.CamerasGridView.AllowUserToResizeRows = false;
            this.CamerasGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.CamerasGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.name,
            this.friendName,
            this.vendor,
            this.status});
            this.CamerasGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CamerasGridView.Location = new System.Drawing.Point(0, 0);
            this.CamerasGridView.Name = "CamerasGridView";
            this.CamerasGridView.ReadOnly = true;
            this.CamerasGridView.RowHeadersVisible = false;
            this.CamerasGridView.RowTemplate.Height = 23;
            this.CamerasGridView.Size = new System.Drawing.Size(708, 154);
            this.CamerasGridView.TabIndex = 0;
            this.CamerasGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.CamerasGridView_CellDoubleClick);
            // 
            // name
            // 
            this.name.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.name.DataPropertyName = "name";
            this.name.HeaderText = "相机型号";
            this.name.Name = "name";
            // 
            // friendName
            // 
            this.friendName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.friendName.DataPropertyName = "friendName";
            this.friendName.FillWeight = 40F;
            this.friendName.HeaderText = "名称";
            this.friendName.Name = "friendName";
            // 
            // vendor
            // 
            this.vendor.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.vendor.DataPropertyName = "vendor";
            this.vendor.FillWeight = 20F;
            this.vendor.HeaderText = "厂商";
            this.vendor.Name = "vendor";
            // 
            // status
            // 
            this.status.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.status.DataPropertyName = "status";
            this.status.FillWeight = 20F;
            this.status.HeaderText = "状态";
            this.status.Name = "status";
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnConnect);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 154);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(708, 34);
            this.pnlButtons.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(447, 6);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(109, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(134, 6);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(109, 23);
            this.btnConnect.TabIndex = 1;
            this.btnConnect.Text = "连接(&O)";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // FrmCameraList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(708, 188);
            this.Controls.Add(this.CamerasGridView);
            this.Controls.Add(this.pnlButtons);
            this.Name = "FrmCameraList";
            this.Text = "FrmCameraList";
            ((System.ComponentModel.ISupportInitialize)(this.CamerasGridView)).EndInit();
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView CamerasGridView;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.DataGridViewTextBoxColumn name;
        private System.Windows.Forms.DataGridViewTextBoxColumn friendName;
        private System.Windows.Forms.DataGridViewTextBoxColumn vendor;
        private System.Windows.Forms.DataGridViewTextBoxColumn status;
    }
}
