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
            this.panel1 = new System.Windows.Forms.Panel();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.CamerasGridView)).BeginInit();
            this.panel1.SuspendLayout();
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
            // panel1
            // 
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 154);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(708, 34);
            this.panel1.TabIndex = 1;
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(447, 6);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(109, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "取消(&C)";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(134, 6);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(109, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "连接(&O)";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // FrmCameraList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(708, 188);
            this.Controls.Add(this.CamerasGridView);
            this.Controls.Add(this.panel1);
            this.Name = "FrmCameraList";
            this.Text = "FrmCameraList";
            ((System.ComponentModel.ISupportInitialize)(this.CamerasGridView)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView CamerasGridView;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.DataGridViewTextBoxColumn name;
        private System.Windows.Forms.DataGridViewTextBoxColumn friendName;
        private System.Windows.Forms.DataGridViewTextBoxColumn vendor;
        private System.Windows.Forms.DataGridViewTextBoxColumn status;
    }
}
