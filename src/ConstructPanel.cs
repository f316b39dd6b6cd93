using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SmartCamera
{
    public partial class ConstructPanel : UserControl
    {
        /// <summary>
        /// Group names are kept in creation order, and their index is also the index of the group's
        /// panel in featurePanel, whatever else the other overloads add to pnlMain.
        /// </summary>
        private List<string> features = new List<string>();
        private List<Panel> featurePanel = new List<Panel>();
        public ConstructPanel()
        {
            InitializeComponent();
            // Starts at zero and grows with each panel, row or group header added; the rows of a
            // collapsed group count only once its header expands it.
            pnlMain.Height = 0;
        }

        public void add(Panel panel)
        {
            panel.Dock = System.Windows.Forms.DockStyle.Top;
            panel.Height = 20;
            pnlMain.Controls.Add(panel);
            pnlMain.Height += panel.Height;
        }

        public void add(Control left, Control right)
        {
            TableLayoutPanel panel = new TableLayoutPanel();
            panel.ColumnCount = 2;
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            panel.RowCount = 1;
            panel.RowStyles.Add(new RowStyle());

            panel.Controls.Add(left, 0, 0);
            panel.Controls.Add(right, 1, 0);
            panel.Height = Math.Max(left.Height, right.Height);

            pnlMain.Controls.Add(panel);
            pnlMain.Height += panel.Height;
        }

        /// <summary>
        /// Creates a collapsed group with a header button on first use of a feature name, then adds
        /// a labelled row to it.
        /// </summary>
        public void add(Control left, Control right, string feature)
        {
            int featureIndex = features.IndexOf(feature);

            if (featureIndex == -1)
            {
                features.Add(feature);

                var featurePanel = new Panel();
                featurePanel.Dock = DockStyle.Top;
                var featureButton = new Button();
                featurePanel.Controls.Add(featureButton);
                featureButton.Dock = DockStyle.Top;
                featureButton.Text = feature;
                featureButton.FlatStyle = FlatStyle.Flat;
                featureButton.Click += featureButton_Click;
                featurePanel.Height = featureButton.Height;
                pnlMain.Controls.Add(featurePanel);
                this.featurePanel.Add(featurePanel);
                pnlMain.Height += featurePanel.Height;

                featureIndex = features.IndexOf(feature);
            }

            var panel = featurePanel[featureIndex];
            // The header was added first and rows go in front of it, so it is the last control; a
            // group taller than its header is expanded.
            bool expanded = panel.Height != panel.Controls[panel.Controls.Count - 1].Height;
            TableLayoutPanel tablePanel = new TableLayoutPanel();
            tablePanel.Dock = DockStyle.Top;
            tablePanel.ColumnCount = 2;
            tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tablePanel.RowCount = 1;
            tablePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tablePanel.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;

            tablePanel.Controls.Add(left, 0, 0);
            tablePanel.Controls.Add(right, 1, 0);
            tablePanel.Height = Math.Max(left.Height, right.Height) + 5;
            panel.Controls.Add(tablePanel);
            // Moving the row to child index zero makes it dock below the header and rows added
            // before it.
            panel.Controls.SetChildIndex(tablePanel, 0);
            if (expanded)
            {
                panel.Height += tablePanel.Height;
                pnlMain.Height += tablePanel.Height;
            }
        }


        /// <summary>
        /// when feature button clicked, show or hide feature detail. 
        /// </summary>
        protected void featureButton_Click(Object sender, EventArgs e)
        {
            Panel fPanel = (Panel)((Button)sender).Parent;
            int height = fPanel.Height;
            if (height == ((Button)sender).Height)
            {
                height = 0;
                foreach (Control item in fPanel.Controls)
                {
                    height += item.Height;
                }
            }
            else
            {
                height = ((Button)sender).Height;
            }
            pnlMain.Height = pnlMain.Height - fPanel.Height + height;
            fPanel.Height = height;
        }

        private void ConstructPanel_Load(object sender, EventArgs e)
        {
            pnlMain.Width = this.Width - 25;
        }
    }
}
