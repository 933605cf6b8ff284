namespace SmartBuy.Sage50c.Forms.UserControls
{
    partial class UserControlBuyTransactionCharts
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            this.chartPercetange = new System.Windows.Forms.DataVisualization.Charting.Chart();
            ((System.ComponentModel.ISupportInitialize)(this.chartPercetange)).BeginInit();
            this.SuspendLayout();
            // 
            // chartPercetange
            // 
            chartArea1.Name = "ChartArea1";
            this.chartPercetange.ChartAreas.Add(chartArea1);
            this.chartPercetange.Dock = System.Windows.Forms.DockStyle.Fill;
            legend1.Name = "Legend1";
            this.chartPercetange.Legends.Add(legend1);
            this.chartPercetange.Location = new System.Drawing.Point(0, 0);
            this.chartPercetange.Name = "chartPercetange";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Series1";
            this.chartPercetange.Series.Add(series1);
            this.chartPercetange.Size = new System.Drawing.Size(1038, 400);
            this.chartPercetange.TabIndex = 0;
            this.chartPercetange.Text = "chart1";
            // 
            // UserControlBuyTransactionCharts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chartPercetange);
            this.Name = "UserControlBuyTransactionCharts";
            this.Size = new System.Drawing.Size(1038, 400);
            ((System.ComponentModel.ISupportInitialize)(this.chartPercetange)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.DataVisualization.Charting.Chart chartPercetange;

        #endregion Component Designer generated code
    }
}
